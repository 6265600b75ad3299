/*
 * Declares an interface for objects that supply a text label.
 */
using System.Net.NetworkInformation;
using log4net;

internal interface IDescribable
{
    string GetLabel();
}
