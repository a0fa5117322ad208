// Stand-in for Unity's engine (headless): the Java bridge (AndroidJavaObject, AndroidJavaClass). No Java VM runs here, so no Java class is ever found.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected AndroidJavaObject(string className)
        {
            throw new Exception("JNI: no Java VM, class " + className + " not found");
        }

        public T Call<T>(string methodName, params object[] args) => throw new InvalidOperationException("JNI: no Java VM");

        public T GetStatic<T>(string fieldName) => throw new InvalidOperationException("JNI: no Java VM");

        public T CallStatic<T>(string methodName, params object[] args) => throw new InvalidOperationException("JNI: no Java VM");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
