public sealed partial class FileDropRow
{
    private sealed partial class InvokeState
    {
        /// <summary>
        /// Applies the requested state on the row's UI thread.
        /// </summary>
        public void Apply()
        {
            Owner.SetActive(Active);
            Owner.UpdateOpenTooltip();
        }
    }
}
