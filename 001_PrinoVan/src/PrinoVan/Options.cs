namespace PrinoVan
{
    /// <summary>
    /// What the wizard does when the OpenVPN network adapter check fails.
    /// </summary>
    public enum Options
    {
        Ask,
        Reinstall,
        Skip
    }
}
