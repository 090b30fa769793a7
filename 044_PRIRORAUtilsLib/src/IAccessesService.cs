/*
 * Declares running a callback against a service, returning either a bool or the callback's result.
 */
using System;

namespace PRIRORA.UtilsLib
{
    public interface IAccessesService<out TService> where TService : class
    {
        bool AccessService(Action<TService> action);
        TResult AccessService<TResult>(Func<TService, TResult> func);
    }
}
