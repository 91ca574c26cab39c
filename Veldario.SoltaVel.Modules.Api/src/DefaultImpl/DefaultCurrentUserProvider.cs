/*
 * Keeps a current user per thread: Impersonate stores a user in a ThreadLocal slot that only the
 * calling thread sees, and CurrentUser reads that slot and falls back to DefaultCurrentUser when
 * the thread has set nothing. Dispose releases the ThreadLocal.
 */
using System;
using System.Threading;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultCurrentUserProvider : ICurrentUserProvider, IDisposable
    {
        public UserInfo CurrentUser
        {
            // Impersonate(null) makes the thread fall back to DefaultCurrentUser again.
            get { return currentUser.Value ?? DefaultCurrentUser; }
        }

        public UserInfo DefaultCurrentUser { get; set; }

        readonly ThreadLocal<UserInfo> currentUser = new ThreadLocal<UserInfo>();

        private bool isDisposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                // The flag is set before disposing, so a second Dispose call does nothing.
                isDisposed = true;
                currentUser.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Потокобезопасное установлени пользователя, от имени которого работает текущий файл. 
        /// </summary>
        public void Impersonate(UserInfo newUser)
        {
            currentUser.Value = newUser;
        }

    }
}
