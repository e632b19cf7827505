/*
 * Names the five obstacle material kinds, numbered 0 to 4 with Rock as the default.
 */
namespace BeltaZa.PeldaTor.Core.Collisions;

public enum ObstacleMaterialKind
{
    Rock = 0,
    Metal = 1,
    Composite = 2,
    Shield = 3,
    Terrain = 4
}
