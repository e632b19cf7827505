/*
 * Numbers the four simulation sub-tick slices 0 to 3; each name gives the systems assigned to that
 * slice.
 */
using BeltaZa.Framework.Math;
using System.Collections.Frozen;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Simulation;

public enum SubTickSliceIndex
{
	Slice0KinematicsAndManeuvers = 0,
	Slice1SubTickCombatAndBallistics = 1,
	Slice2SensorsAndFormations = 2,
	Slice3WorldSystemsAndSnapshots = 3
}
