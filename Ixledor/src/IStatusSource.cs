/*
 * Declares an interface for objects that report their status as a KeyNode.
 */
using System.Security.Cryptography;
using log4net;
using Ixledor.Library;

internal interface IStatusSource
{
    KeyNode GetStatus();
}
