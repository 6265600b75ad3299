/*
 * Declares shared state for a table of strings looked up by number, a settings type with small
 * nested data holders and two interval values, and the fields, disposal and service state values
 * of a Windows Forms main window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using LibraryFunctions;
using wifi;
using Timer = System.Timers.Timer;

static partial class StringTable
{
   /// <summary>
   /// Initial capacity 66 only presizes the dictionary and does not cap how many entries it holds.
   /// </summary>
   static readonly Dictionary<int, string> cache = new Dictionary<int, string>(66);
   static BinaryReader reader;
   static byte[] buffer;
   static short seed;
   static int position;
   static byte[] keyBytes;
   static int length;
}

sealed class Settings
{
   sealed class ViewState
   {
       public bool IsReady;
       public bool IsPaused;
       public Boolean IsCancelled;
      public MainForm Owner;
      public ViewState()
         { }
   }
   sealed class MessageHolder
   {
      public string Message;
      public MessageHolder()
         { }
   }
   sealed class FileEntry
   {
      public string FileName;
      public bool IsLocked;
      public FileEntry()
         { }
   }

   static int longInterval = 60;
   static int shortInterval = 30;
   /// <summary>
   /// Set once by the static initializer, before Settings is first used, through a numeric lookup
   /// in StringTable.
   /// </summary>
   static string text = StringTable.GetString(830216386);
   public Settings()
       { }
}

#region Forms

sealed partial class MainForm : System.Windows.Forms.Form
{
   IContainer components;
   Button button;
   Label label;
   public MainForm()
   {
      InitializeComponent();
   }
   protected override void Dispose(bool disposing)
   {
      // Owned components are disposed only on explicit disposal; when disposing is false, only the
      // base form's cleanup runs.
      if (disposing && components != null) {
         components.Dispose();
      }
      base.Dispose(disposing);
   }
   /// <summary>
   /// Values count up from zero: Init is 0, ShuttingDown 1, Clearing 2, Restarting 3 and Done 4.
   /// </summary>
   public enum ServiceState
   {
      Init = 0,
      ShuttingDown,
      Clearing,
      Restarting,
      Done,
   };
   private delegate void StateChangedHandler(ServiceState state);
}

#endregion
