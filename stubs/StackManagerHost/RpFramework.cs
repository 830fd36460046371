// Stand-in for the RPC framework of the stack manager host (metaschema and server core), not the real thing.
// It holds only what the SM_DNS plugin and its client stubs use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Ixlevik.RpFramework.Metaschema;

namespace Ixlevik.RpFramework
{
	public class XProtocolObjectSkeleton
	{
		public enum eValidateMode { Full }
	}
}

namespace Ixlevik.RpFramework.Metaschema
{
	public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
	{
		public ReadOnlyDictionary(IDictionary<TKey, TValue> i_map) : base(i_map) { }
	}

	public class SchemaNode
	{
		public SchemaNode(Type i_type, ReadOnlyDictionary<string, PropertyMetadata> i_properties)
		{
			Type = i_type;
			Properties = i_properties;
		}
		public Type Type { get; private set; }
		public ReadOnlyDictionary<string, PropertyMetadata> Properties { get; private set; }
	}

	/// <summary>
	/// What the attributes of one serializable property declare.
	/// </summary>
	public class PropertyMetadata
	{
		public string Name { get; private set; }
		public PropertyInfo Property { get; private set; }
		public object DefaultValue { get; private set; }
		public ValidationMinMaxAttribute MinMax { get; private set; }

		public static ReadOnlyDictionary<string, PropertyMetadata> GetPropertiesMetadata(Type i_type)
		{
			Dictionary<string, PropertyMetadata> map = new Dictionary<string, PropertyMetadata>();
			foreach (PropertyInfo property in i_type.GetProperties())
			{
				if (!property.IsDefined(typeof(SerializablePropertyAttribute), true))
					continue;
				DefaultValueAttribute defaultValue = (DefaultValueAttribute)Attribute.GetCustomAttribute(property, typeof(DefaultValueAttribute));
				map[property.Name] = new PropertyMetadata
				{
					Name = property.Name,
					Property = property,
					DefaultValue = defaultValue == null ? null : defaultValue.Value,
					MinMax = (ValidationMinMaxAttribute)Attribute.GetCustomAttribute(property, typeof(ValidationMinMaxAttribute)),
				};
			}
			return new ReadOnlyDictionary<string, PropertyMetadata>(map);
		}
	}

	/// <summary>
	/// Backing store of one property; it starts at the default that the owner's property declares.
	/// </summary>
	public class PropertyValue<T> : IDisposable
	{
		public PropertyValue(object i_owner, string i_name)
		{
			Name = i_name;
			PropertyMetadata metadata;
			if (PropertyMetadata.GetPropertiesMetadata(i_owner.GetType()).TryGetValue(i_name, out metadata) && metadata.DefaultValue != null)
				Value = (T)Convert.ChangeType(metadata.DefaultValue, typeof(T));
		}
		public string Name { get; private set; }
		public T Value { get; set; }
		public void Dispose() { }
	}

	public class SerializablePropertyAttribute : Attribute { }
	public class ShadowedAttribute : Attribute { }
	public class SynchronizedAttribute : Attribute { }
	public class HelpAttribute : Attribute { public HelpAttribute(string i_text) { Text = i_text; } public string Text { get; private set; } }
	public class DisplayOrderAttribute : Attribute { public DisplayOrderAttribute(int i_order) { Order = i_order; } public int Order { get; private set; } }
	public class DefaultValueAttribute : Attribute { public DefaultValueAttribute(object i_value) { Value = i_value; } public object Value { get; private set; } }
	public class ChoicesAttribute : Attribute { public ChoicesAttribute(bool i_freeText, params object[] i_choices) { Choices = i_choices; } public object[] Choices { get; private set; } }
	public class ValidationMinMaxAttribute : Attribute
	{
		public ValidationMinMaxAttribute(long i_min, long i_max, string i_condition) { Min = i_min; Max = i_max; }
		public long Min { get; private set; }
		public long Max { get; private set; }
	}
}

namespace Ixlevik.RpFramework.Server.Core
{
	public interface IRequest { }
	public class XRemoteMethod { }
	public class PackageManager
	{
		public class ClassInfo
		{
			public ClassInfo(ClassInfo i_parent, Type i_type, int i_version, bool i_serverInstantiate, ArrayList i_methods, string i_help)
			{
				Parent = i_parent;
				Type = i_type;
			}
			public ClassInfo Parent { get; private set; }
			public Type Type { get; private set; }
		}
	}

	public class ValueChangeEvent : EventArgs
	{
		public ValueChangeEvent(string i_name, object i_oldValue, object i_newValue) { Name = i_name; OldValue = i_oldValue; NewValue = i_newValue; }
		public string Name { get; private set; }
		public object OldValue { get; private set; }
		public object NewValue { get; private set; }
	}
	public delegate void ValueChangeHandler(object i_sender, ValueChangeEvent i_event);

	/// <summary>
	/// Context of the running request: one per thread here.
	/// </summary>
	public class ExecContext
	{
		[ThreadStatic] private static ExecContext ms_current;
		public static ExecContext CurrentContext { get { return ms_current ?? (ms_current = new ExecContext()); } }
		public bool DisableEvents { get; set; }
		public void ProcessEvent(ValueChangeHandler i_handler, object i_sender, ValueChangeEvent i_event)
		{
			if (!DisableEvents)
				i_handler(i_sender, i_event);
		}
	}

	public class PropertyBool : PropertyValue<bool> { public PropertyBool(ServerObjectBase i_owner, string i_name) : base(i_owner, i_name) { } }
	public class PropertyInt : PropertyValue<long> { public PropertyInt(ServerObjectBase i_owner, string i_name) : base(i_owner, i_name) { } }
	public class PropertyString : PropertyValue<string> { public PropertyString(ServerObjectBase i_owner, string i_name) : base(i_owner, i_name) { } }

	/// <summary>
	/// Server object in a tree: a port group, its plugins, their ranges.
	/// </summary>
	public abstract class ServerObjectBase : XProtocolObjectSkeleton, IDisposable
	{
		internal ServerObjectBase m_parent;
		internal IList m_container;
		private bool m_initDone;

		public ServerObjectBase GetParent() { return m_parent; }
		public ServerObjectBase GetAncestor(Type i_type)
		{
			for (ServerObjectBase o = m_parent; o != null; o = o.m_parent)
				if (i_type.IsInstanceOfType(o))
					return o;
			return null;
		}

		protected void InitOnce()
		{
			if (m_initDone)
				return;
			m_initDone = true;
			OnInitOnce();
		}
		protected virtual void OnInitOnce() { }
		protected internal virtual void OnValidate(eValidateMode i_mode) { }

		public virtual ReadOnlyDictionary<string, PropertyMetadata> _MetadataMap { get { return PropertyMetadata.GetPropertiesMetadata(GetType()); } }
		public virtual SchemaNode schema { get { return new SchemaNode(GetType(), _MetadataMap); } }
		public virtual XRemoteMethod GetRemoteMethod(string i_fingerprint) { return null; }
		public virtual bool EventMatcher(IRequest i_context) { return true; }

		public void Dispose() { Dispose(true); }
		protected virtual void Dispose(bool disposing) { }
	}

	/// <summary>
	/// List property of child objects; an added object gets the owner as its parent.
	/// </summary>
	public class PropertyObjectList : ArrayList, IDisposable
	{
		private readonly ServerObjectBase m_owner;

		public PropertyObjectList(ServerObjectBase i_owner, string i_name, Type i_elementType)
		{
			m_owner = i_owner;
			Name = i_name;
			ElementType = i_elementType;
		}
		public string Name { get; private set; }
		public Type ElementType { get; private set; }

		public override int Add(object i_value) { Adopt(i_value); return base.Add(i_value); }
		public override void Insert(int i_index, object i_value) { Adopt(i_value); base.Insert(i_index, i_value); }
		private void Adopt(object i_value)
		{
			ServerObjectBase child = (ServerObjectBase)i_value;
			child.m_parent = m_owner;
			child.m_container = this;
		}

		public void Dispose()
		{
			foreach (ServerObjectBase child in this)
				child.Dispose();
			Clear();
		}
	}
}
