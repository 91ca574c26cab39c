/*
 * Adds a typed outcome to AsyncResult: Success or Fail stores the result or error and then
 * completes. FetchResultsFromAsyncOperation blocks until then and returns the result or rethrows
 * the stored error.
 */
using System;
using System.Reflection;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class AsyncResult<T> : AsyncResult
    {
        public Exception Exception { get; set; }
        public T Result { get; set; }

        public AsyncResult(AsyncCallback callback, Object state) : base(callback, state)
        {
        }

        public virtual void Fail(Exception ex)
        {
            Exception = ex;
            Complete();
        }

        public virtual void Success(T result)
        {
            Result = result;
            Complete();
        }

        public T FetchResultsFromAsyncOperation()
        {
            if (!IsCompleted)
            {
                // The handle is closed after waiting, so it must not be waited on again for this
                // instance.
                AsyncWaitHandle.WaitOne();
                AsyncWaitHandle.Close();
            }
            if (Exception != null)
            {
                // The stored error is wrapped, with its message copied, in a
                // TargetInvocationException.
                throw new TargetInvocationException(Exception.Message, Exception);
            }
            return Result;
        }

        public override string ToString()
        {
            return "Обработчик асинхронного запроса";
        }
    }
}
