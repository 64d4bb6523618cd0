// Stand-in for MvvmCross's IoC container and trace (package not served here): singletons, lazy
// singletons, resolution and construction with constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        static readonly Dictionary<Type, Lazy<object>> singletons = new Dictionary<Type, Lazy<object>>();

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            singletons[typeof(TInterface)] = new Lazy<object>(() => instance);
        }

        public static void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            singletons[typeof(TInterface)] = new Lazy<object>(() => constructor());
        }

        public static TInterface Resolve<TInterface>() where TInterface : class
        {
            return (TInterface)Resolve(typeof(TInterface));
        }

        static object Resolve(Type type)
        {
            // An unregistered type throws InvalidOperationException here, while MvvmCross's
            // container throws its own MvxIoCResolveException.
            if (!singletons.TryGetValue(type, out var instance))
                throw new InvalidOperationException("Nothing registered for " + type.FullName);
            return instance.Value;
        }

        /// <summary>
        /// Builds the type through its widest public constructor, resolving every parameter.
        /// </summary>
        public static object IocConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        public static void Trace(string format, params object[] args)
        {
            Console.WriteLine("[trace] " + (args.Length == 0 ? format : string.Format(format, args)));
        }
    }
}
