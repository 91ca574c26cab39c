/*
 * Reflection-based factory that refuses abstract types and builds others through their
 * parameterless constructor.
 */
using System;

namespace Veldario.AttributeSource
{
    public class DefaultAttributeFactory : IAttributeFactory
    {
        public bool CanCreateAttributeInstance<T>()
        {
            // Interfaces also report IsAbstract, so they are refused too.
            if (typeof(T).IsAbstract)
                return false;
            return true;
        }

        public T CreateAttributeInstance<T>()
        {
            return Activator.CreateInstance<T>();
        }
    }
}
