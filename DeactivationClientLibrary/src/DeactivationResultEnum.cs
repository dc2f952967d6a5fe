namespace DeactivationClientLibrary
{
    /// <summary>
    /// The &lt;ResponseCode&gt; of the activation service's DeactivateEx answer (the codes of
    /// ActivationClientLibrary.ActivationResponses).
    /// </summary>
    public enum DeactivationResultEnum
    {
        Success = 0,                // SUCCESS
        ActivationNotFound = 13,    // NO_ACTIV_FOUND
        StickerCodeNotFound = 32,   // STICKER_NOT_FOUND_DEACT
    }
}
