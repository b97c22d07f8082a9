/*
 * Base for one-per-field attributes that accept or reject a value.
 */
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public abstract class ValidatorAttribute : Attribute
{
    public abstract bool Validate(object value);
}
