/*
 * Adapts a delegate to IComparer so a lambda can drive sorting; Compare returns whatever sign the
 * delegate returns.
 */
using System;
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Collections
{
    public class LambdaComparer<T> : IComparer<T>
    {
        private readonly Func<T, T, int> compareFunction;

        public LambdaComparer(Func<T, T, int> compareFunction)
        {
            this.compareFunction = compareFunction;
        }

        public int Compare(T x, T y) { return compareFunction(x, y); }
    }
}
