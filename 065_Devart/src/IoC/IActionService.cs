/*
 * Declares a registry of actions keyed by Type for registering, removing, checking, fetching and
 * running them, mostly in Type-based and generic forms.
 */
using System;

namespace Devart.IoC
{
    public interface IActionService
    {
        IAction this[Type actionType] { get; }
        void RegisterAction<TAction>() where TAction : IAction;
        void RegisterAction(Type actionType);
        /// <summary>
        /// Registers a caller-supplied action instance under the given key type.
        /// </summary>
        void RegisterAction(Type actionType, IAction action);
        void RegisterAction(Type actionType, Type actionInstanceType);
        void UnregisterAction(Type actionType);
        bool HasAction(Type actionType);
        bool HasAction<T>() where T : IAction;
        IAction GetAction(Type actionType);
        T GetAction<T>() where T : IAction;
        bool ExecuteAction(Type actionType, params object[] args);
        bool ExecuteAction<T>(params object[] args) where T : IAction;
    }
} 
