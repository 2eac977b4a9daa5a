namespace Nortavik.PullConnect.Shared
{
    public enum FlowIdentifier
    {
        Unspecified,
        JalvaVan,
        Sam,
        Bag
    }
}
