// Замена пакета ReactiveUI.Fody (не раздаётся NuGet): атрибут [Reactive] и ткач Fody, который переписывает
// сеттер каждого автосвойства с [Reactive] в this.RaiseAndSetIfChanged(ref <поле>, value, "<Имя>").
using System;
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}

public class ModuleWeaver : BaseModuleWeaver
{
    public override IEnumerable<string> GetAssembliesForScanning() => Enumerable.Empty<string>();

    public override void Execute()
    {
        var reactiveUi = ModuleDefinition.AssemblyReferences.FirstOrDefault(a => a.Name == "ReactiveUI");
        if (reactiveUi == null)
            return;

        var raise = ModuleDefinition.AssemblyResolver.Resolve(reactiveUi).MainModule
            .GetType("ReactiveUI.IReactiveObjectExtensions").Methods
            .Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4);

        foreach (var type in ModuleDefinition.GetTypes())
        {
            // Only [Reactive] properties are woven here. ReactiveUI.Fody also weaves
            // [ObservableAsProperty] properties and weaves only types deriving from an
            // IReactiveObject implementation. This stub rewrites any type.
            foreach (var property in type.Properties.Where(p => p.SetMethod != null && p.CustomAttributes
                         .Any(a => a.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute")))
            {
                var field = type.Fields.Single(f => f.Name == $"<{property.Name}>k__BackingField");
                var call = new GenericInstanceMethod(ModuleDefinition.ImportReference(raise));
                call.GenericArguments.Add(type);
                call.GenericArguments.Add(property.PropertyType);

                var body = property.SetMethod.Body;
                body.Instructions.Clear();
                var il = body.GetILProcessor();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldflda, field);
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Call, call);
                il.Emit(OpCodes.Pop);
                il.Emit(OpCodes.Ret);
                body.OptimizeMacros();
            }
        }
    }
}
