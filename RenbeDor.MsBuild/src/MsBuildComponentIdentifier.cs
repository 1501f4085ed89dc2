/*
 * Identifies this component to analytics under the fixed name "MsBuild".
 */
using RenbeDor.Analytics;

namespace RenbeDor.MsBuild
{
    public class MsBuildComponentIdentifier : IComponentIdentifier
    {
        public string Identifier => "MsBuild";

    }
}
