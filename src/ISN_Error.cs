/*
 * Holds a numeric error code and a description, either given directly or parsed from a
 * code|description string.
 */
using UnityEngine;

public class ISN_Error {
    protected int _Code;
    protected string _Description;
    public ISN_Error(int code, string description) {
        _Code = code;
        _Description = description;
    }
    public ISN_Error(string errorData) {
        // For "5|Timeout" the code is 5 and the description Timeout. Text after a second bar is
        // dropped, and a string with no bar or a non-numeric code throws.
        string[] data = errorData.Split('|');
        _Code = System.Convert.ToInt32(data[0]);
        _Description = data[1];
    }
    //--------------------------------------
    //  GET/SET
    //--------------------------------------
    public int Code
    {
        get
        {
            return _Code;
        }
    }
    public string Description
    {
        get
        {
            return _Description;
        }
    }
}
