using System.Windows.Forms;

/// <summary>
/// The store: ShowStore asks the billing service for the purchase and ShowWindow tells the user
/// its answer. ShowStoreDialog does both and returns OK only when the purchase was paid.
/// </summary>
internal sealed class StorePurchaseController
{
    private bool paid;

    public void ShowStore()
    {
        paid = StoreBilling.Purchase();
    }

    public void ShowWindow()
    {
        string text = paid ? "Thank you for your purchase." : "Nothing was bought.";
        MessageBox.Show(text, AppInfo.GetTheme().NameLong + " Store", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public DialogResult ShowStoreDialog()
    {
        ShowStore();
        ShowWindow();
        return paid ? DialogResult.OK : DialogResult.Cancel;
    }
}
