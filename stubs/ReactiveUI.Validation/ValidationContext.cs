// Замена пакета ReactiveUI.Validation (не раздаётся NuGet): только то, что вызывает ConfigurationViewModel.
namespace ReactiveUI.Validation.Contexts
{
    public class ValidationContext
    {
    }
}

namespace ReactiveUI.Validation.Abstractions
{
    public interface IValidatableViewModel
    {
        Contexts.ValidationContext ValidationContext { get; }
    }
}
