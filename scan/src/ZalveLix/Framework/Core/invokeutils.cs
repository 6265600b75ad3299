/*
 * Adapts an Action to a Func<object> that runs it and returns null, so void callers can reuse
 * Func-based code.
 */
using System;

namespace ZalveLix.Framework.Core
{
    public static class InvokeUtils
    {
        public static Func<object> AsFunc(this Action action)
        {
            return new Func<object>(
                delegate
                {
                    action();
                    return null;
                });
        }
    }
}
