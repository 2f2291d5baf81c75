/*
 * Registers callbacks under a message and calls them when that message is sent.
 */
using System;

namespace FenmeTor
{
    public interface ILightWeakEventManager
    {
        void Register(ApplicationMessages message, Action callback);
        void Send(ApplicationMessages message);
    }
}
