// Stand-in for Xamarin.Forms: DependencyService and MessagingCenter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public static class DependencyService
    {
        static readonly object gate = new object();
        static readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (gate)
            {
                implementations[typeof(T)] = typeof(TImpl);
                instances.Remove(typeof(T));
            }
        }

        public static T Get<T>() where T : class
        {
            lock (gate)
            {
                if (instances.TryGetValue(typeof(T), out var existing)) return (T)existing;
                // Only types passed to Register are found here. Xamarin.Forms also finds
                // implementations marked with the Dependency attribute in the app's assemblies.
                if (!implementations.TryGetValue(typeof(T), out var impl)) return null;
                var created = (T)Activator.CreateInstance(impl);
                instances[typeof(T)] = created;
                return created;
            }
        }
    }

    /// <summary>
    /// This stub has no Unsubscribe, so a subscription ends only once its subscriber, or a target
    /// held weakly, is garbage collected. Xamarin.Forms also lets a subscriber remove itself with
    /// Unsubscribe.
    /// </summary>
    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public WeakReference Target;
            public MethodInfo Method;
            public Delegate Strong;

            public bool Alive => Subscriber.IsAlive && (Strong != null || Target == null || Target.IsAlive);

            public void Invoke(object[] args)
            {
                if (Strong != null) Strong.DynamicInvoke(args);
                else Method.Invoke(Target?.Target, args);
            }
        }

        static readonly Dictionary<(string, Type, Type), List<Subscription>> subscriptions = new Dictionary<(string, Type, Type), List<Subscription>>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
            Raise(message, typeof(TSender), typeof(TArgs), new object[] { sender, args });
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
            Raise(message, typeof(TSender), null, new object[] { sender });
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback) where TSender : class
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), callback);

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, callback);

        static void Add(object subscriber, string message, Type sender, Type args, Delegate callback)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            var s = new Subscription { Subscriber = new WeakReference(subscriber), Method = callback.GetMethodInfo() };
            if (callback.Target == null || ReferenceEquals(callback.Target, subscriber)) s.Target = callback.Target == null ? null : new WeakReference(callback.Target);
            else s.Strong = callback;
            lock (subscriptions)
            {
                var key = (message, sender, args);
                if (!subscriptions.TryGetValue(key, out var list)) subscriptions[key] = list = new List<Subscription>();
                list.Add(s);
            }
        }

        static void Raise(string message, Type sender, Type args, object[] callArgs)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            List<Subscription> copy;
            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue((message, sender, args), out var list)) return;
                list.RemoveAll(s => !s.Alive);
                copy = list.ToList();
            }
            foreach (var s in copy)
                if (s.Alive) s.Invoke(callArgs);
        }
    }
}
