/*
 * Two dispatch contracts: one passes a single value, the other passes a value with caller-supplied
 * context.
 */
namespace Landenor.Helpers.DesignPatterns
{
    #region DispatcherInterfaces

    public interface IDispatcher<TValue>
    {
        void Dispatch(TValue val);
    }

    public interface IDispatcher<TValue, TContext>
    {
        void Dispatch(TValue val, TContext context);
    }

    #endregion
}
