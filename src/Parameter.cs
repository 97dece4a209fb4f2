/*
 * Holds a name/value pair that can be cloned and printed as "name = value".
 */
using System;


namespace RalneLio
{
   /// <summary>
   /// a generic key word / setting class
   /// </summary>
   [Serializable]
    public class Parameter : ICloneable
    {
    private string _name;
    private string _value;

    public override string ToString()
    {
      // When both parts are non-empty, trailing spaces and '=' are trimmed from the name, so "Key
      // =" with "5" prints "Key = 5"; otherwise the two are joined as they are.
      if (Name.Length > 0 && Value.Length > 0) return Name.TrimEnd(new char[] { ' ', '=' }) + " = " + Value;
      else return Name + Value;
    }

    public object Clone()
    {
      return new Parameter(Name, Value);
    }


    public Parameter(string name, string val)
    {
      _name = name;
      _value = val;
    }
    /// <summary>
    /// An empty value makes ToString print only the name.
    /// </summary>
    public Parameter(string name)
    {
      _name = name;
      _value = "";
    }

    public string Name
    {
      get { return _name; }
      set { _name = value;}
    }
    public string Value
    {
      get { return _value; }
      set { _value = value; }
    }
  }

}
