/*
 * Owns the current kernel and lets its module be swapped at runtime. SetModule builds the new
 * kernel before it disposes the old one, so Kernel does not point at a disposed kernel. Objects
 * resolved before a swap came from the disposed kernel, so callers should resolve again from
 * Kernel.
 */
using Ninject;
using Ninject.Modules;

namespace Plugin.MtsPremium.App
{
    /// <summary>
    /// Ядро Ninject плагина; модуль можно подменить (SetModule) и вернуть исходный (ResetModule)
    /// </summary>
    public class NinjectController
    {
        private readonly NinjectModule _defaultModule;

        public IKernel Kernel { get; private set; }

        public NinjectController(NinjectModule module)
        {
            _defaultModule = module;
            Kernel = new StandardKernel(module);
        }

        public void SetModule(NinjectModule module)
        {
            var previous = Kernel;
            Kernel = new StandardKernel(module);
            previous.Dispose();
        }

        public void ResetModule()
        {
            SetModule(_defaultModule);
        }
    }
}
