/*
 * Inspector property attribute holding the System.Type passed to its constructor.
 */
using UnityEngine;

public class InterfaceAttribute : PropertyAttribute
{
    public System.Type interfaceType;
    
    public InterfaceAttribute(System.Type interfaceType)
    {
        this.interfaceType = interfaceType;
    }
}
