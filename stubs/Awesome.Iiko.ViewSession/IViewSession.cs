// Замена пакета Awesome.Iiko.ViewSession (не раздаётся NuGet): только тип, который называет PluginContext.
namespace Awesome.Iiko.ViewSession
{
    public interface IViewSession
    {
    }
}
