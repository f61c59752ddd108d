using System.Reflection;
using System.Reflection.Emit;

/// <summary>
/// Working state passed between the steps that build one binding subclass.
/// </summary>
public class TypeGeneratorModel
{
    public TypeBuilder myTypeBuilder;
    public bool isChangedBindable;
    public System.Type parentType;
    public FieldBuilder parentField;
    public FieldBuilder propertyNameField;
    public string propertyName; // name of current property in cycle
    public PropertyInfo property; // current property in cycle
    public MethodBuilder methodBuilder;

    /// <summary>
    /// The current property's own accessors, whatever name Bindable gives it.
    /// </summary>
    public MethodInfo getter
    {
        get
        {
            return property.GetGetMethod();
        }
    }
    public MethodInfo setter
    {
        get
        {
            return property.GetSetMethod();
        }
    }
}
