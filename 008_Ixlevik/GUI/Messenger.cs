using System;
using System.Collections.Generic;

namespace Ixlevik.LMnext.GUI
{
    /// <summary>
    /// Dispatches notifications by name to every action registered under that name, in the order
    /// they were registered, on the caller's thread.
    /// </summary>
    public class Messenger
    {
        private readonly Dictionary<string, List<Action<object>>> m_actions = new Dictionary<string, List<Action<object>>>();
        private readonly object m_lock = new object();

        public void Register(string message, Action callback)
        {
            add(message, (param) => callback());
        }

        /// <summary>
        /// The parameter sent with the notification is cast to T; a notification without a
        /// parameter passes null.
        /// </summary>
        public void Register<T>(string message, Action<T> callback)
        {
            add(message, (param) => callback((T)param));
        }

        public void NotifyColleagues(string message)
        {
            NotifyColleagues(message, null);
        }

        public void NotifyColleagues(string message, object parameter)
        {
            List<Action<object>> actions;
            lock (m_lock)
            {
                if (!m_actions.TryGetValue(message, out actions))
                {
                    return;
                }
                // A copy, so an action may register further actions while it runs.
                actions = new List<Action<object>>(actions);
            }

            foreach (Action<object> action in actions)
            {
                action(parameter);
            }
        }

        private void add(string message, Action<object> action)
        {
            lock (m_lock)
            {
                List<Action<object>> actions;
                if (!m_actions.TryGetValue(message, out actions))
                {
                    actions = new List<Action<object>>();
                    m_actions.Add(message, actions);
                }
                actions.Add(action);
            }
        }
    }
}
