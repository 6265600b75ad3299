using System;
using System.Windows.Forms;

internal sealed class StorePurchaseController
{
    public void ShowStore() { throw new NotImplementedException(); }
    public void ShowWindow() { throw new NotImplementedException(); }
    public DialogResult ShowStoreDialog() { throw new NotImplementedException(); }
}
