// Замена пакета Ninject (не раздаётся NuGet): только то, что вызывает плагин, поверх Microsoft.Extensions.DependencyInjection.
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel : IServiceProvider, IDisposable
    {
    }

    public interface IContext
    {
        IKernel Kernel { get; }
    }

    public class StandardKernel : IKernel, IContext
    {
        private readonly ServiceProvider _provider;

        public StandardKernel(params NinjectModule[] modules)
        {
            IServiceCollection services = new ServiceCollection();
            foreach (var module in modules)
            {
                module.Bindings.Clear();
                module.Load();
                foreach (var binding in module.Bindings.Values)
                {
                    services.Add(binding.Describe(this));
                }
            }
            _provider = services.BuildServiceProvider();
        }

        public IKernel Kernel => this;

        /// <summary>
        /// An unbound type throws here, whereas Ninject creates an unbound concrete class on
        /// request.
        /// </summary>
        public object GetService(Type serviceType) => _provider.GetRequiredService(serviceType);

        public void Dispose() => _provider.Dispose();
    }

    public static class ResolutionExtensions
    {
        public static T Get<T>(this IKernel kernel) => (T)kernel.GetService(typeof(T));
    }
}

namespace Ninject.Modules
{
    public abstract class NinjectModule
    {
        internal readonly Dictionary<Type, IBinding> Bindings = new Dictionary<Type, IBinding>();

        public abstract void Load();

        public BindingBuilder<T> Bind<T>()
        {
            var binding = new BindingBuilder<T>();
            // A second Bind of the same type replaces the first, whereas Ninject keeps both
            // bindings.
            Bindings[typeof(T)] = binding;
            return binding;
        }

        public BindingBuilder<T> Rebind<T>() => Bind<T>();
    }
}

namespace Ninject.Syntax
{
    internal interface IBinding
    {
        ServiceDescriptor Describe(IContext context);
    }

    public class BindingBuilder<T> : IBinding
    {
        private Func<IContext, object> _method;
        private Type _implementation = typeof(T);
        private object _constant;
        private ServiceLifetime _lifetime = ServiceLifetime.Transient;

        public BindingBuilder<T> To<TImplementation>() where TImplementation : T
        {
            _implementation = typeof(TImplementation);
            return this;
        }

        public BindingBuilder<T> ToMethod(Func<IContext, T> method)
        {
            _method = context => method(context);
            return this;
        }

        public BindingBuilder<T> ToConstant(T value)
        {
            _constant = value;
            return this;
        }

        public BindingBuilder<T> InSingletonScope()
        {
            _lifetime = ServiceLifetime.Singleton;
            return this;
        }

        ServiceDescriptor IBinding.Describe(IContext context)
        {
            if (_constant != null)
                return new ServiceDescriptor(typeof(T), _constant);
            if (_method != null)
                return new ServiceDescriptor(typeof(T), _ => _method(context), _lifetime);
            return new ServiceDescriptor(typeof(T), _implementation, _lifetime);
        }
    }
}
