/*
 * Holds plugin-wide values: the plugin name, a 30-second message timeout, a seven-day trial
 * period, an attribute name string, and a builder for per-order return keys.
 */
using System;
using System.Reflection;

namespace Resto.Front.Api.DalneNex.Service.Project
{
    internal class GlobalConst
    {
        /// <summary>
        /// Read once, when the type is first initialized, from the assembly this code is compiled
        /// into.
        /// </summary>
        internal static readonly string NamePlugin = Assembly.GetExecutingAssembly().GetName().Name;

        internal static readonly TimeSpan TimeOutMessage = new TimeSpan(0, 0, 30);

        internal const string ConfigAttribute = "NullableAttribute"; 

        internal static readonly TimeSpan TrialPeriod = TimeSpan.FromDays(7);

        private const string ReturnCustomDataKey = "PRIROLINFiscalRegister-Return";

        /// <summary>
        /// One key per order number, joined with a colon: order 42 gives
        /// "PRIROLINFiscalRegister-Return:42".
        /// </summary>
        internal static string GetReturnCustomDataKey(int orderNumber)
        {
            return string.Join(":" ,ReturnCustomDataKey, orderNumber);
        }
    }
}
