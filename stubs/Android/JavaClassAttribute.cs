// Marks a C# stand-in with the full name of the Java class it stands in for (looked up by UnityEngine.AndroidJavaObject).
using System;

namespace StubsAndroid
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public readonly string Name;

        public JavaClassAttribute(string name)
        {
            Name = name;
        }
    }
}
