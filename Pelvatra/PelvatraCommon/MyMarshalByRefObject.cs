using System;

namespace PelvatraCommon
{
    /// <summary>
    /// Base of the objects a Pelvatra service hands to its clients by reference.
    /// </summary>
    public class MyMarshalByRefObject : MarshalByRefObject
    {
    }
}
