/// <summary>
/// Groups an email preset, a Semantic string, a creator and a delete preset into one value.
/// </summary>
public struct NewEmailData
{
    public ServiceClient.WAFService.Preset EmailPreset;
    public string Semantic;
    public WAFramework.PresetCreator Creator;
    public ServiceClient.WAFService.Preset DeletePreset;
}
