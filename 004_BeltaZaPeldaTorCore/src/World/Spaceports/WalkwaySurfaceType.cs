/*
 * Lists four walkway surface types, with FlatDeck as the zero default.
 */
namespace BeltaZa.PeldaTor.Core.World.Spaceports;

public enum WalkwaySurfaceType
{
    FlatDeck = 0,
    StairwellRamp = 1,
    ElevatedCatwalk = 2,
    LandingPad = 3
}
