/*
 * Field attribute carrying an optional key name; the parameterless constructor leaves Name null.
 */
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class CommandDeserializable : Attribute
{
    private readonly string _name;

    public CommandDeserializable()
    {

    }

    public CommandDeserializable(string name)
    {
        _name = name;
    }

    public string Name  
    {
        get
        {
            return _name;
        }
    }
}
