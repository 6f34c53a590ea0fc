using App.Kvm;

namespace ClusterHost
{
    /// <summary>
    /// Result of a boundary test: NewPosition and NewClientId are valid only when Crossed is true,
    /// and the start percentages place the cursor on the new screen.
    /// </summary>
    class CrossingResult
    {
        public override string ToString()
        {
            // The client id goes through the privacy text builder rather than into the log as is.
            return $"{Crossed} {NewPosition} {SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(SeamlessKVM.PrivacyType.ClientID, NewClientId) })} {StartPercentX} {StartPercentY}";
        }

        public bool Crossed = false;
        public int NewPosition = -1;
        public string NewClientId = string.Empty;
        public float StartPercentX = 0.0f;
        public float StartPercentY = 0.0f;
    }
}
