namespace PelsaTix.Resources.Custom
{
    /// <summary>
    /// What an entry holds, for the platform's autofill service (AutoFillEffect.Type).
    /// </summary>
    public enum AutofillContentType
    {
        Username,
        Password
    }
}
