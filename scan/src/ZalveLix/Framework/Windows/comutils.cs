/*
 * Runs a delegate on a thread whose COM apartment state is given either directly or by a
 * COMInvokeAttribute on a class. The Type-based overloads read that attribute and pass its state
 * to the generic core, and the Action overloads go through AsFunc. The core either calls the
 * delegate inline or runs it on a new thread and blocks until that thread ends, so the caller gets
 * a synchronous result.
 */
using System;
using System.Linq;

using System.Threading;

using ZalveLix.Framework.Core;

namespace ZalveLix.Framework.Windows
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
    public class COMInvokeAttribute : Attribute
    {
        /// <summary>
        /// Null when the parameterless constructor is used; COMInvoke then keeps the caller's own
        /// apartment and runs the delegate inline.
        /// </summary>
        public ApartmentState? Value { get; private set; }
        public COMInvokeAttribute(ApartmentState value)
        {
            Value = value;
        }
        public COMInvokeAttribute()
        { }
    }

    public static class COMUtils
    {
        public static T COMInvoke<T>(ApartmentState state, Func<T> func)
        {
            if (Thread.CurrentThread.GetApartmentState() == state)
            {
                return func();
            }

            // The worker delegate writes ret and ex, and they are read only after Join, so the
            // worker's result or exception reaches the calling thread.
            T ret = default(T);
            Exception ex = null;
            Thread th = new Thread(
                delegate()
                {
                    try
                    {
                        ret = func();
                    }
                    catch (Exception e)
                    {
                        ex = e;
                    }
                });
            th.SetApartmentState(state);
            th.Start();
            th.Join();
            if (ex != null)
            {
                throw ex;
            }
            return ret;
        }
        public static void COMInvoke(ApartmentState state, Action action)
        {
            COMInvoke(state, action.AsFunc());
        }

        public static T COMInvoke<T>(Type ctype, Func<T> func)
        {
            var attribute = ctype.GetCustomAttributes<COMInvokeAttribute>().SingleOrDefault();
            if (attribute == null)
            {
                throw new ArgumentException("A COMInvokeAttribute wasn't found on the specified class.");
            }
            return COMInvoke(attribute.Value ?? Thread.CurrentThread.GetApartmentState(),func);
        }
        public static void COMInvoke(Type ctype, Action action)
        {
            COMInvoke(ctype,action.AsFunc());
        }

    }
}
