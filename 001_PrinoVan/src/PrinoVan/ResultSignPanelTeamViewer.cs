namespace PrinoVan
{
    /// <summary>
    /// The traffic light of the TeamViewer row; it behaves like every other row's light.
    /// </summary>
    public class ResultSignPanelTeamViewer : ResultSignPanelLeft
    {
    }
}
