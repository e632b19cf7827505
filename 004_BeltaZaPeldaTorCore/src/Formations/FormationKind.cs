/*
 * Lists formation kinds, with None as the zero and default value.
 */
namespace BeltaZa.PeldaTor.Core.Formations;

public enum FormationKind
{
    None = 0,
    VicWedge = 1,
    Echelon = 2,
    Trail = 3,
    Diamond = 4
}
