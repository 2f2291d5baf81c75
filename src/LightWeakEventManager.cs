using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Helpers;

namespace FenmeTor
{
    /// <summary>
    /// Calls the callbacks registered for a message when it is sent. A callback's target is held
    /// only weakly, so registering keeps no subscriber alive; dead callbacks are dropped on Send.
    /// </summary>
    public class LightWeakEventManager : ILightWeakEventManager
    {
        private readonly Dictionary<ApplicationMessages, List<WeakAction>> _callbacks =
            new Dictionary<ApplicationMessages, List<WeakAction>>();

        public void Register(ApplicationMessages message, Action callback)
        {
            List<WeakAction> callbacks;
            if (!_callbacks.TryGetValue(message, out callbacks))
                _callbacks[message] = callbacks = new List<WeakAction>();
            callbacks.Add(new WeakAction(callback));
        }

        public void Send(ApplicationMessages message)
        {
            List<WeakAction> callbacks;
            if (!_callbacks.TryGetValue(message, out callbacks))
                return;
            callbacks.RemoveAll(c => !c.IsAlive);
            foreach (WeakAction callback in callbacks.ToList())
                callback.Execute();
        }
    }
}
