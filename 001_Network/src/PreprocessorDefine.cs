/*
 * Attribute carrying one string value, set once by its constructor.
 */
using System;

public class PreprocessorDefine : Attribute
{
    public PreprocessorDefine(string _Value)
    {
        Value = _Value;
    }

    public string Value { get; private set; }
}
