/*
 * Builds subclasses of bindable model types at runtime with Reflection.Emit, and routes the change
 * notifications they raise. generateType derives a class whose name comes from bindingNameByType,
 * mirrors the parent's public constructors, and overrides the setter of each [Bindable] property
 * so that it calls the base setter and then reports the change. Types implementing IModelBindable
 * report straight to onBindingModelChanged through dataModelChanged. Other types get public parent
 * and propertyName fields, kept up to date by setParentReference, and dataChanged climbs that
 * parent chain to build a dotted path. convert and init create the generated types by name from
 * the dynamic assembly, so a type has to be generated before either is called for it.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using System.Runtime.Remoting;

public static class Binding
{

    /// <summary>
    /// Used both as the prefix of every generated type name and as the assembly name given to
    /// Activator.CreateInstance, so the two stay in agreement.
    /// </summary>
    private const string assemblyName = "BindingDynamicAssembly";

    /// <summary>
    /// The single global sink for model changes, called with the model and a dotted property path
    /// such as "weapon.damage".
    /// </summary>
    public static Action<object, string> onBindingModelChanged;
	
	/// <summary>
	/// Convert instance to binding class
	/// </summary>
	/// <param name="bindableObject">instance of class</param>
	/// <typeparam name="T">is the type of binding class</typeparam>
	/// <returns>instance of binding class</returns>
    public static T convert<T>(IBindable bindableObject)
    {
        // Creates the generated subclass by name with no constructor arguments, so it needs a
        // mirrored parameterless constructor.
        ObjectHandle myInstance = Activator.CreateInstance(Binding.assemblyName, bindingNameByType(bindableObject.GetType()));
        object result = myInstance.Unwrap();
        // Walks from the runtime type up to object, copying the instance fields declared at each
        // level. DeclaredOnly together with the walk is what reaches the private fields of base
        // classes. Because the result derives from the source's type, every copied field exists on
        // it, and its own parent and propertyName keep their constructor values.
        for (Type t = bindableObject.GetType(); t != null; t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                field.SetValue(result, field.GetValue(bindableObject));
            }
        }
        return (T)result;
    }

    /// <summary>
    /// Create an instance with binding by it`s constructor
    /// </summary>
    /// <param name="args">Arguments for target constructor</param>
    /// <typeparam name="T">Interface of binding class</typeparam>
    /// <returns>Instance of binding class</returns>

    public static T init<T>(params object[] args) where T : IBindable
    {
        if (args != null && args.Length > 0)
        {
            Debug.LogWarning("constructor with args for Class " + typeof(T) + "  will not work in web player build");
        }
        // typeof(T) is what gets converted to a name, so T must be the concrete class a binding
        // type was generated from. args pick the mirrored constructor whose parameters match.
        ObjectHandle myInstance = Activator.CreateInstance(Binding.assemblyName, bindingNameByType(typeof(T)), false, 0, null, args, null, null, null);
        return (T)myInstance.Unwrap();
    }

    /// <summary>
    /// Writes public fields named exactly "parent" and "propertyName", which generated non-model
    /// types carry. An object without such a field is left unchanged for that field, and a null obj
    /// is ignored. Passing null for both arguments detaches the object.
    /// </summary>
    public static void setParentReference(object obj, object parent, string propertyName)
    {
        if (obj == null)
            return;

        FieldInfo fieldInfo = obj.GetType().GetField("parent");

        if (fieldInfo != null)
        {
            fieldInfo.SetValue(obj, parent);
        }

        fieldInfo = obj.GetType().GetField("propertyName");

        if (fieldInfo != null)
        {
            fieldInfo.SetValue(obj, propertyName);
        }
    }

    public static void dataModelChanged(object model, string propertyName)
    {
        // If nobody is subscribed, the change is logged and dropped.
        if(onBindingModelChanged == null)
        {
            Debug.LogWarning(string.Format("Not found listener for changed model {0} with property {1}", model, propertyName));
            return;
        }
        onBindingModelChanged(model, propertyName);
    }

    /// <summary>
    /// Climbs to the nearest IModelBindable, adding one path segment per level. For example, a
    /// child stored as "weapon" of an intermediate object that is itself stored as "slot" of model
    /// M sets "damage". This gives dataChanged(intermediate, "weapon", "damage"), then
    /// dataChanged(M, "slot", "weapon.damage"), and M reports "slot.weapon.damage". A null parent,
    /// or one that implements neither interface, ends the chain with no notification.
    /// </summary>
    public static void dataChanged(object parent, string parentPropertyName, string propertyName)
    {
        if (parent == null)
            return;

        if (parent.isImplementInterface<IModelBindable>())
        {
            dataModelChanged(parent, parentPropertyName + "." + propertyName);
        } else if (parent.isImplementInterface<IChangedParentBindable>())
        {
            IChangedParentBindable bindable = parent as IChangedParentBindable;

            dataChanged(bindable.getParent(), bindable.getPropertyName(), parentPropertyName + "." + propertyName);
        }
    }

    /// <summary>
    /// Defines and bakes an empty public type, BindingDynamicAssembly.BindingLinkedType, in the
    /// given module.
    /// </summary>
    private static void generateLinkedType(ModuleBuilder myModBuilder)
    {
        TypeBuilder myType = myModBuilder.DefineType(Binding.assemblyName + ".BindingLinkedType", TypeAttributes.Public);
        Type type = myType.CreateType();

        if (type == null)
            Debug.LogError("Didn`t create type " + myType.ReflectedType);
    }

    private static void generateType(System.Type parentType, ModuleBuilder myModBuilder)
    {
        if ((parentType.Attributes & TypeAttributes.Sealed) != 0)
        {
            Debug.LogError(parentType + " is sealed");
        }

        // Per-type state shared by the emit helpers. property and propertyName are overwritten for
        // each property in the loop below.
        TypeGeneratorModel model = new TypeGeneratorModel();
        model.parentType = parentType;
        // Deriving from parentType is what lets the overridden setters and mirrored constructors
        // run on top of the parent's own code.
        model.myTypeBuilder = myModBuilder.DefineType(Binding.bindingNameByType(parentType), TypeAttributes.Public, parentType);
        // Model types notify the global sink themselves and get no parent link. Every
        // isChangedBindable branch below follows from this flag.
        model.isChangedBindable = parentType.isImplementInterface<IModelBindable>();

        System.Type attribType = typeof(SerializableAttribute);
        // SerializableAttribute is not inherited, so the subclass needs it set explicitly to stay
        // serializable.
        model.myTypeBuilder.SetCustomAttribute(new CustomAttributeBuilder(attribType.GetConstructor(Type.EmptyTypes), new object[] { }));

        // The parent fields must exist before the constructors and setters are emitted, because
        // both load and store them.
        generateParentFields(model);
        generateConstructors(model);
        
        foreach (PropertyInfo propertyInfo in parentType.GetProperties())
        {
            Bindable[] properties = (Bindable[])propertyInfo.GetCustomAttributes(typeof(Bindable), true);
            if(properties.Length == 0)
            {
                continue;
            }

            // The reported name is the attribute argument when one is given, otherwise the
            // property name. For example, [Bindable("hp")] on Health reports "hp".
            model.propertyName = properties[0].propertyName != null? properties[0].propertyName : propertyInfo.Name;
            model.property = propertyInfo;

            overrideProperty(model);
        }

		if (!model.isChangedBindable && model.parentField != null) 
		{
			// The public virtual getParent and getPropertyName emitted earlier match this
			// interface. dataChanged checks for it when climbing the chain.
			model.myTypeBuilder.AddInterfaceImplementation(typeof(IChangedParentBindable));
		}

        // Baking the type is what makes it available for creation by name in convert and init.
        Type myType = model.myTypeBuilder.CreateType();

        if (myType == null)
            Debug.LogError("Didn`t create type " + parentType);
    }

    private static void generateParentFields(TypeGeneratorModel model)
    {
        if (model.isChangedBindable)
            return;

        // These are public so that setParentReference can find them through GetField by these
        // exact names.
        model.parentField = model.myTypeBuilder.DefineField("parent", typeof(object), FieldAttributes.Public);
        model.propertyNameField = model.myTypeBuilder.DefineField("propertyName", typeof(string), FieldAttributes.Public);

        // Accessors behind IChangedParentBindable. They are emitted as Virtual so they can serve
        // as interface implementations.
        generateGetPropertyByField(model, "getParent", typeof(object), model.parentField);
        generateGetPropertyByField(model, "getPropertyName", typeof(string), model.propertyNameField);
    }

    private static MethodInfo generateGetPropertyByField(TypeGeneratorModel model, string propertyName, System.Type propertyType, FieldInfo fieldBuilder)
    {
        MethodBuilder methodBuilder = model.myTypeBuilder.DefineMethod(propertyName, MethodAttributes.Public | MethodAttributes.Virtual, propertyType, new System.Type[] { });

        ILGenerator getIL = methodBuilder.GetILGenerator();

        getIL.Emit(OpCodes.Ldarg_0);
        getIL.Emit(OpCodes.Ldfld, fieldBuilder);
        getIL.Emit(OpCodes.Ret);

        return methodBuilder;
    }

    private static void overrideProperty(TypeGeneratorModel model)
    {
        // The parameter type comes from the getter's return type, so the property needs both
        // accessors.
        System.Type propertyType = model.getter.ReturnType;

        MethodInfo method = model.setter;

        if (method == null)
        {
            Debug.LogError("property " + model.propertyName + " setter does not exist");
        }
        if (!method.IsVirtual)
        {
            Debug.LogError("property " + model.propertyName + " has been virtual");
        }

        // The override copies the base setter's attributes and calling convention.
        // DefineMethodOverride at the end binds it to the base setter's slot.
        model.methodBuilder = model.myTypeBuilder.DefineMethod("set_" + model.property.Name, method.Attributes, method.CallingConvention,
            typeof(void), new System.Type[] { propertyType });

        // A property whose type is itself IBindable keeps its value attached: the old value is
        // detached, and the new one gets this object as its parent.
        bool isReferenceType = model.property.PropertyType.isImplementInterface<IBindable>()
        && model.property.GetCustomAttributes(typeof(Bindable), true).Length > 0;

        ILGenerator ilGenerator = model.methodBuilder.GetILGenerator();

        // Slot 0 holds the previous value and slot 2 the stored propertyName. Stloc_0, Ldloc_0 and
        // Stloc_2 address the locals by index, so declaration order matters.
        ilGenerator.DeclareLocal(typeof(object));
        ilGenerator.DeclareLocal(typeof(bool));
        ilGenerator.DeclareLocal(typeof(object));
	
			if(isReferenceType)
			{
				ilGenerator.Emit(OpCodes.Ldarg_0);
				ilGenerator.Emit(OpCodes.Call, model.getter);
				ilGenerator.Emit(OpCodes.Stloc_0);
				
				// The leading Ldarg_0 is not an argument. setParentReference consumes the next
				// three values and returns void, so the Pop discards this extra this and leaves
				// the stack empty. This call detaches the old value.
				ilGenerator.Emit(OpCodes.Ldarg_0);
				ilGenerator.Emit(OpCodes.Ldloc_0);
				ilGenerator.Emit(OpCodes.Ldnull);
				ilGenerator.Emit(OpCodes.Ldnull);
				ilGenerator.EmitCall(OpCodes.Call, typeof(Binding).GetMethod("setParentReference", BindingFlags.Public | BindingFlags.Static), new System.Type[] { typeof(object), typeof(object), typeof(string) });
				ilGenerator.Emit(OpCodes.Pop);
				
				// Same pattern as above: the new value (Ldarg_1) is attached with this object as
				// parent under the reported property name.
				ilGenerator.Emit(OpCodes.Ldarg_0);
				ilGenerator.Emit(OpCodes.Ldarg_1);
				ilGenerator.Emit(OpCodes.Ldarg_0);
				ilGenerator.Emit(OpCodes.Ldstr, model.propertyName);
				ilGenerator.EmitCall(OpCodes.Call, typeof(Binding).GetMethod("setParentReference", BindingFlags.Public | BindingFlags.Static), new System.Type[] { typeof(object), typeof(object), typeof(string) });
				ilGenerator.Emit(OpCodes.Pop);
			}
        
        // Call rather than Callvirt runs the parent's setter directly, because a virtual call
        // would dispatch back into this override. The value is stored before any notification, and
        // every assignment notifies, with no check for an unchanged value.
        ilGenerator.Emit(OpCodes.Ldarg_0);
        ilGenerator.Emit(OpCodes.Ldarg_1);
        ilGenerator.Emit(OpCodes.Call, model.setter);

		
		if(!model.isChangedBindable)
		{
        // Forwards as dataChanged(this.parent, this.propertyName, name). A detached object has a
        // null parent, so nothing is reported.
        ilGenerator.Emit(OpCodes.Ldarg_0);
		ilGenerator.Emit(OpCodes.Ldfld, model.propertyNameField);
		ilGenerator.Emit(OpCodes.Stloc_2);
		
        ilGenerator.Emit(OpCodes.Ldarg_0);
		ilGenerator.Emit(OpCodes.Ldfld, model.parentField);
		ilGenerator.Emit(OpCodes.Ldloc_2);
		ilGenerator.Emit(OpCodes.Ldstr, model.propertyName);
		ilGenerator.EmitCall(OpCodes.Call, typeof(Binding).GetMethod("dataChanged", BindingFlags.Public | BindingFlags.Static), new System.Type[] { typeof(object), typeof(string), typeof(string) });
		}
		else
		{
        // Model types report directly as dataModelChanged(this, name).
        ilGenerator.Emit(OpCodes.Ldarg_0);
        ilGenerator.Emit(OpCodes.Ldstr, model.propertyName);
        ilGenerator.EmitCall(OpCodes.Call, typeof(Binding).GetMethod("dataModelChanged", BindingFlags.Public | BindingFlags.Static), new System.Type[] { typeof(object), typeof(string) });
		}
		
        ilGenerator.Emit(OpCodes.Ret);

        // Maps the new method onto the base setter's virtual slot, so calls made through the
        // parent type also reach the notifying version.
        model.myTypeBuilder.DefineMethodOverride(model.methodBuilder, model.setter);
    }

    private static string bindingNameByType(System.Type type)
    {
        // Calls replaceLast on the full type name, swapping the simple name for "Binding" plus
        // that name, then adds the assembly prefix. convert, init and generateType all go through
        // this, so lookup and definition agree.
        return Binding.assemblyName + "." + type.ToString().replaceLast(type.Name, "Binding" + type.Name);
    }

    private static void generateConstructors(TypeGeneratorModel model)
    {
        TypeBuilder typeBuilder = model.myTypeBuilder;
        System.Type parent = model.parentType;
        // GetConstructors yields public instance constructors only, and constructors ending in a
        // params array are skipped.
        foreach (ConstructorInfo constructor in parent.GetConstructors())
        {
            ParameterInfo[] parameters = constructor.GetParameters();
            if (parameters.Length > 0 && parameters.Last().IsDefined(typeof(ParamArrayAttribute), false))
                continue;

            Type[] paramTypes = parameters.Select(p => p.ParameterType).ToArray();
            Type[][] paramReqModifiers = parameters.Select(p => p.GetRequiredCustomModifiers()).ToArray();
            Type[][] paramOptModifiers = parameters.Select(p => p.GetOptionalCustomModifiers()).ToArray();

            // Parameter types, custom modifiers, names, defaults and attributes are all copied, so
            // arguments that match a parent constructor also match its counterpart.
            ConstructorBuilder cb = typeBuilder.DefineConstructor(MethodAttributes.Public, constructor.CallingConvention,
                paramTypes, paramReqModifiers, paramOptModifiers);
            for (var i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                // DefineParameter counts from 1, because position 0 is the return value.
                var builder = cb.DefineParameter(i + 1, parameter.Attributes, parameter.Name);
                if ((parameter.Attributes & ParameterAttributes.HasDefault) != 0)
                    builder.SetConstant(parameter.RawDefaultValue);

                foreach (var customAttri in buildCustomAttributes(parameter.GetCustomAttributes(true)))
                    builder.SetCustomAttribute(customAttri);
            }

            foreach (var customAttri in buildCustomAttributes(constructor.GetCustomAttributes(true)))
                cb.SetCustomAttribute(customAttri);

            ILGenerator ilGen = cb.GetILGenerator();

            // Loads this and then arguments 1 to n in order, calls the parent constructor, and for
            // non-model types resets parent to null and propertyName to an empty string.
            ilGen.Emit(OpCodes.Nop);
            ilGen.Emit(OpCodes.Ldarg_0);
            for (int i = 1; i <= parameters.Length; i++)
            {
                ilGen.Emit(OpCodes.Ldarg, i);
            }

            ilGen.Emit(OpCodes.Call, constructor);
            
            ilGen.DeclareLocal(typeof(object));
            
			if(!model.isChangedBindable)
			{
			ilGen.Emit(OpCodes.Ldarg_0);
			ilGen.Emit(OpCodes.Ldnull);
			ilGen.Emit(OpCodes.Stfld, model.parentField);
				
			ilGen.Emit(OpCodes.Ldarg_0);
			ilGen.Emit(OpCodes.Ldstr, "");
			ilGen.Emit(OpCodes.Stfld, model.propertyNameField);
			}
            ilGen.Emit(OpCodes.Ret);
        }
    }
    /// <summary>
    /// Only CustomAttributeData items produce builders, and any other element is skipped. Named
    /// arguments are split into properties and fields, and the values are filtered in the same
    /// order so each value lines up with its member.
    /// </summary>
    private static CustomAttributeBuilder[] buildCustomAttributes(IEnumerable<object> customAttributes)
    {
        var result = new List<CustomAttributeBuilder>();

        foreach (var customAttri in customAttributes)
        {
            var metadata = customAttri as CustomAttributeData;
            if (metadata == null) continue;

            var constructorArgs = metadata.ConstructorArguments.Select(a => a.Value).ToArray();
            var namedProperties = metadata.NamedArguments.Select(a => a.MemberInfo).OfType<PropertyInfo>().ToArray();
            var namedPropertyValues = metadata.NamedArguments.Where(a => a.MemberInfo is PropertyInfo).Select(a => a.TypedValue.Value).ToArray();
            var namedFields = metadata.NamedArguments.Select(a => a.MemberInfo).OfType<FieldInfo>().ToArray();
            var namedFieldValues = metadata.NamedArguments.Where(a => a.MemberInfo is FieldInfo).Select(a => a.TypedValue.Value).ToArray();
            result.Add(new CustomAttributeBuilder(
                metadata.Constructor, constructorArgs,
                namedProperties, namedPropertyValues,
                namedFields, namedFieldValues));
        }

        return result.ToArray();
    }

    /// <summary>
    /// Defines a private backing field named "_" plus the name, and a property whose non-virtual
    /// get and set read and write that field directly, with no notification.
    /// </summary>
    private static PropertyBuilder generateFieldWithProperties(string propertyName, System.Type propertyType, TypeBuilder myTypeBuilder)
    {
        //generate field
        FieldBuilder fieldBuilder = myTypeBuilder.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);

        //generate property
        PropertyBuilder propertyBuilder = myTypeBuilder.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);

        //methodBuilder for get property
        MethodBuilder propGetMethodBuilder = myTypeBuilder.DefineMethod("get_" + propertyName,
            MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName,
            propertyType, System.Type.EmptyTypes);

        ILGenerator propGetMethodIlGenerator = propGetMethodBuilder.GetILGenerator();
        propGetMethodIlGenerator.Emit(OpCodes.Ldarg_0);
        propGetMethodIlGenerator.Emit(OpCodes.Ldfld, fieldBuilder);
        propGetMethodIlGenerator.Emit(OpCodes.Ret);

        //methodBuilder for set property
        MethodBuilder propSetMethodBuilder = myTypeBuilder.DefineMethod("set_" + propertyName,
            MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName, null,
            new System.Type[] { propertyType });

        ILGenerator propSetMethodIlGenerator = propSetMethodBuilder.GetILGenerator();
        propSetMethodIlGenerator.Emit(OpCodes.Ldarg_0);
        propSetMethodIlGenerator.Emit(OpCodes.Ldarg_1);
        propSetMethodIlGenerator.Emit(OpCodes.Stfld, fieldBuilder);
        propSetMethodIlGenerator.Emit(OpCodes.Ret);

        //set setter and getter methods in property
        propertyBuilder.SetGetMethod(propGetMethodBuilder);
        propertyBuilder.SetSetMethod(propSetMethodBuilder);

        return propertyBuilder; //return property with field
    }

}

/// <summary>
/// Pairs a source with a target. dataChanged copies the source's current value into the target, for
/// example from a model's hp getter into a label setter.
/// </summary>
public class BindingProperty<T>
{
    private readonly Func<T> _getOutput;
    private readonly Action<T> _setOutput;

    public BindingProperty(Func<T> getOutput, Action<T> setOutput)
    {
        _getOutput = getOutput;
        _setOutput = setOutput;
    }

    public void dataChanged()
    {
        _setOutput(_getOutput());
    }
}
