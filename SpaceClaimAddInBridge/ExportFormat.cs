namespace SpaceClaimAddInBridge
{
    /// <summary>
    /// The 3D formats a model is exchanged in between GibbsCAM and SpaceClaim.
    /// </summary>
    public enum ExportFormat
    {
        ParasolidBinary,
        ParasolidTextByGibbsCAM,
        Step,
        Sat,
        ACIS_12000,
    }
}
