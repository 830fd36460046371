// Stand-in for the client side of the RPC framework and the stack manager's client base classes, not the real thing.
// Objects live in a local transaction context; nothing goes to a server.
using System;
using System.Collections.Generic;
using System.Reflection;
using Ixlevik.RpFramework.Client;
using Ixlevik.RpFramework.Metaschema;

namespace Ixlevik.RpFramework.Client
{
	public interface ITransactionContext
	{
		ClientObjectBase CreateNewObject(Type i_type);
		ClientObjectBase CreateOrGetObject(Type i_type, Guid i_objectId);
	}

	/// <summary>
	/// Keeps the objects made through it by id.
	/// </summary>
	public class TransactionContext : ITransactionContext
	{
		private readonly Dictionary<Guid, ClientObjectBase> m_objects = new Dictionary<Guid, ClientObjectBase>();

		public ClientObjectBase CreateNewObject(Type i_type) { return CreateOrGetObject(i_type, Guid.NewGuid()); }
		public ClientObjectBase CreateOrGetObject(Type i_type, Guid i_objectId)
		{
			ClientObjectBase obj;
			if (!m_objects.TryGetValue(i_objectId, out obj))
				m_objects[i_objectId] = obj = (ClientObjectBase)Activator.CreateInstance(i_type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this, i_objectId }, null);
			return obj;
		}
	}

	public abstract class ClientObjectBase
	{
		protected ClientObjectBase(ITransactionContext i_context, Guid i_objectId) { _Context = i_context; _ObjectId = i_objectId; }
		public ITransactionContext _Context { get; private set; }
		public Guid _ObjectId { get; private set; }
		/// <summary>
		/// The state is already local here, so there is nothing to fetch.
		/// </summary>
		protected void _Prefetch() { }
		public abstract SchemaNode _Schema { get; }
		public abstract ReadOnlyDictionary<string, PropertyMetadata> _MetadataMap { get; }
	}

	public class PropertyBool : PropertyValue<bool> { public PropertyBool(ClientObjectBase i_owner, string i_name) : base(i_owner, i_name) { } }
	public class PropertyInt : PropertyValue<long> { public PropertyInt(ClientObjectBase i_owner, string i_name) : base(i_owner, i_name) { } }
	public class PropertyString : PropertyValue<string> { public PropertyString(ClientObjectBase i_owner, string i_name) : base(i_owner, i_name) { } }

	public class PropertySubNodeList
	{
		private readonly List<ClientObjectBase> m_items = new List<ClientObjectBase>();

		public PropertySubNodeList(ClientObjectBase i_container, string i_name, Type i_elementType)
		{
			Container = i_container;
			Name = i_name;
			ElementType = i_elementType;
		}
		public ClientObjectBase Container { get; private set; }
		public string Name { get; private set; }
		public Type ElementType { get; private set; }
		public int Count { get { return m_items.Count; } }

		public ClientObjectBase this[int i_index] { get { return m_items[i_index]; } set { m_items[i_index] = value; } }
		public ClientObjectBase Get(int i_index) { return m_items[i_index]; }
		public ClientObjectBase[] ToArray() { return m_items.ToArray(); }
		public Array ToArray(Type i_type)
		{
			Array array = Array.CreateInstance(i_type, m_items.Count);
			Array.Copy(m_items.ToArray(), array, m_items.Count);
			return array;
		}
		public void Insert(int i_index, ClientObjectBase i_value) { m_items.Insert(i_index, i_value); }
		public void AddRange(IEnumerable<ClientObjectBase> i_values) { m_items.AddRange(i_values); }
		public int Add(ClientObjectBase i_value) { m_items.Add(i_value); return m_items.Count - 1; }
		public bool Contains(ClientObjectBase i_value) { return m_items.Contains(i_value); }
		public int IndexOf(ClientObjectBase i_value) { return m_items.IndexOf(i_value); }
		public void Remove(ClientObjectBase i_value) { m_items.Remove(i_value); }
	}
}

namespace Ixlevik.Valdelin.StackManager.stubs
{
	public abstract class IpProvider : ClientObjectBase { protected IpProvider(ITransactionContext i_context, Guid i_objectId) : base(i_context, i_objectId) { } }
	public abstract class LayerRange : ClientObjectBase { protected LayerRange(ITransactionContext i_context, Guid i_objectId) : base(i_context, i_objectId) { } }
	public abstract class PortGroupDatawAssociates : ClientObjectBase { protected PortGroupDatawAssociates(ITransactionContext i_context, Guid i_objectId) : base(i_context, i_objectId) { } }
}
