/*
 * Describes a single pro feature that can report its state and be disabled.
 */
using RenbeDor.Licensing;

namespace RenbeDor.Features
{
    public interface IProFeature
    {
        string Name { get; }

        Changeable<bool> ShouldShowRosette { get; }

        bool IsEnabled { get; }

        void Disable();
    }
}
