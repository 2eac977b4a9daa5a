/*
 * The assembly attribute ties this enum to the PullConnect message trail context. Unspecified is
 * the zero value.
 */
[assembly: Nortavik.Messaging.MessageTrailContext("PullConnect", typeof(Nortavik.PullConnect.Shared.FlowIdentifier))]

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
