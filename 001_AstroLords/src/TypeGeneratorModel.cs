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
    public MethodBuilder methodBuilder;

    /// <summary>
    /// Looked up by the accessor name on parentType, so a property name supplied through Bindable
    /// must match a real property name.
    /// </summary>
    public MethodInfo getter
    {
        get
        {
            return parentType.GetMethod("get_" + propertyName);
        }
    }
    public MethodInfo setter
    {
        get
        {
            return parentType.GetMethod("set_" + propertyName);
        }
    }
}
