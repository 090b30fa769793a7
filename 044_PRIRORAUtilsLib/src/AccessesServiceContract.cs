/*
 * Abstract contract class that implements IAccessesService<TService> explicitly, with both
 * AccessService overloads throwing NotSupportedException instead of running the given action or
 * function.
 */
namespace PRIRORA.UtilsLib
{
    using System;
    
    internal abstract class AccessesServiceContract<TService> : IAccessesService<TService> where TService : class
    {
        bool IAccessesService<TService>.AccessService(Action<TService> action)
        {
            throw new NotSupportedException();
        }

        TResult IAccessesService<TService>.AccessService<TResult>(Func<TService, TResult> func)
        {
            throw new NotSupportedException();
        }
    }
}
