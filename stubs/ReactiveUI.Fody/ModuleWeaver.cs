// Stand-in for the ReactiveUI.Fody weaver. A [Reactive] auto-property's setter becomes
// RaiseAndSetIfChanged on its backing field; a get-only [ObservableAsProperty] auto-property reads
// the ObservableAsPropertyHelper that ToPropertyEx stores in the field "<Name>$Helper".
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "netstandard";
        yield return "mscorlib";
    }

    public override bool ShouldCleanReference => false;

    public override void Execute()
    {
        var reactiveUI = ModuleDefinition.AssemblyReferences.FirstOrDefault(a => a.Name == "ReactiveUI");
        if (reactiveUI == null)
        {
            return;
        }
        var module = ModuleDefinition.AssemblyResolver.Resolve(reactiveUI).MainModule;
        var raiseAndSet = ModuleDefinition.ImportReference(module.GetType("ReactiveUI.IReactiveObjectExtensions").Methods
            .Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4));
        var helperType = module.GetType("ReactiveUI.ObservableAsPropertyHelper`1");
        var getValue = ModuleDefinition.ImportReference(helperType.Properties.Single(p => p.Name == "Value").GetMethod);

        foreach (var type in ModuleDefinition.GetTypes().ToList())
        {
            foreach (var property in type.Properties)
            {
                var backingField = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                if (backingField == null)
                {
                    continue;
                }
                if (HasAttribute(property, "ReactiveAttribute") && property.SetMethod != null)
                {
                    WeaveSetter(property, backingField, raiseAndSet);
                }
                else if (HasAttribute(property, "ObservableAsPropertyAttribute"))
                {
                    WeaveGetter(type, property, backingField, helperType, getValue);
                }
            }
        }
    }

    private static bool HasAttribute(PropertyDefinition property, string name) =>
        property.CustomAttributes.Any(a => a.AttributeType.FullName == "ReactiveUI.Fody.Helpers." + name);

    private void WeaveSetter(PropertyDefinition property, FieldDefinition backingField, MethodReference raiseAndSet)
    {
        var call = new GenericInstanceMethod(raiseAndSet);
        call.GenericArguments.Add(property.DeclaringType);
        call.GenericArguments.Add(property.PropertyType);
        var body = property.SetMethod.Body;
        body.Instructions.Clear();
        var il = body.GetILProcessor();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldflda, backingField);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Ldstr, property.Name);
        il.Emit(OpCodes.Call, call);
        il.Emit(OpCodes.Pop);
        il.Emit(OpCodes.Ret);
    }

    private void WeaveGetter(TypeDefinition type, PropertyDefinition property, FieldDefinition backingField,
        TypeDefinition helperType, MethodReference getValue)
    {
        var helperInstance = ModuleDefinition.ImportReference(helperType).MakeGenericInstanceType(property.PropertyType);
        var helperField = new FieldDefinition(property.Name + "$Helper", FieldAttributes.Private, helperInstance);
        type.Fields.Add(helperField);
        var value = new MethodReference(getValue.Name, getValue.ReturnType, helperInstance) { HasThis = true };

        var body = property.GetMethod.Body;
        body.Instructions.Clear();
        var il = body.GetILProcessor();
        var noHelper = il.Create(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldfld, helperField);
        il.Emit(OpCodes.Brfalse_S, noHelper);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldfld, helperField);
        il.Emit(OpCodes.Callvirt, value);
        il.Emit(OpCodes.Ret);
        il.Append(noHelper);
        il.Emit(OpCodes.Ldfld, backingField);
        il.Emit(OpCodes.Ret);
    }
}
