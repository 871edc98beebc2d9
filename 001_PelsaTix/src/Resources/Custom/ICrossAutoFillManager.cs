namespace PelsaTix.Resources.Custom
{
    /// <summary>
    /// The device's autofill service: Commit ends the current autofill context, so the service
    /// can save the credentials entered in the fields marked by AutoFillEffect.
    /// </summary>
    public interface ICrossAutoFillManager
    {
        void Commit();
    }
}
