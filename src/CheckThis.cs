/*
 * Field validator that accepts a value when it is true, a non-empty string, a nonzero primitive
 * number, or otherwise non-null, and logs an error whenever the value fails.
 */
using UnityEngine;
using System;

public class CheckThis : ValidatorAttribute
{
    private void Err(bool _err)
    {
        if(_err == false)
        {
            Debug.LogError("check this");
        }
    }

    public override bool Validate(object value)
    {
        bool _ret = true;

        if(value is bool)
        {
            _ret = (bool)value == true;
            Err(_ret);
            return _ret;
        }

        if(value is string)
        {
            _ret = !string.IsNullOrEmpty((string)value);
            Err(_ret);
            return _ret;
        }

        // Numbers are compared after widening to double, so 0 and 0.0f both fail while -3 passes.
        if(value != null && value.GetType().IsValueType && value.GetType().IsPrimitive)
        {
            _ret = Convert.ToDouble(value) != 0;
            Err(_ret);
            return _ret;
        }

        _ret = value != null;
        Err(_ret);
        return _ret;
    }
}
