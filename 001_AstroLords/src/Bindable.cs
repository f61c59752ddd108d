/*
 * Marks a property for binding, optionally giving the name that notifications report.
 */
using System;

public class Bindable : Attribute
{
    public readonly string propertyName;

    public Bindable()
    {

    }
    public Bindable(string propertyName)
    {
        this.propertyName = propertyName;
    }
}
