/*
 * Builds a frame's 3D visual as a child node and exposes typed mount markers inside it.
 * UpdateAppearance swaps in a hull from an asset provider and rebinds the markers by name, and
 * ApplyLod then shows or hides the muzzle and wing markers.
 */
using BeltaZa.PeldaTor.Client.Visuals;
using BeltaZa.PeldaTor.Core.Visuals;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

public partial class ModularFrameVisualRigNode : Node3D
{
	public FrameVisualAppearance CurrentAppearance { get; private set; }

	public Node3D CurrentVisualHull { get; private set; }
	public Marker3D HullBodySocket { get; private set; }
	public Marker3D ArticulatedTurretSocket { get; private set; }
	public Marker3D PrimaryMuzzleLeftSocket { get; private set; }
	public Marker3D PrimaryMuzzleRightSocket { get; private set; }
	public Marker3D SecondaryWingLeftSocket { get; private set; }
	public Marker3D SecondaryWingRightSocket { get; private set; }
	public Marker3D ThrusterExhaustSocket { get; private set; }

	public void UpdateAppearance(
		in FrameVisualAppearance appearance,
		IFrameVisualAssetProvider provider = null)
	{
		CurrentAppearance = appearance;
		provider ??= CompositeFrameVisualAssetProvider.Shared;

		if (CurrentVisualHull != null)
		{
			// QueueFree defers deletion, so the old hull may still sit in the tree during this
			// frame while the new one is added.
			CurrentVisualHull.QueueFree();
			CurrentVisualHull = null;
		}

		CurrentVisualHull = provider.BuildFrameVisual(appearance.Role, in appearance);
		AddChild(CurrentVisualHull);

		BindSockets(CurrentVisualHull);
	}

	public void ApplyLod(CosmeticLodLevel lod)
	{
		// Only the enum's zero value means full detail; any other level hides the muzzle and wing
		// markers.
		var fullDetail = default(CosmeticLodLevel) == lod;

		// Markers are null before the first hull is built or when the hull lacks them; markers
		// bound by a later UpdateAppearance are not changed here.
		if (PrimaryMuzzleLeftSocket != null)
			PrimaryMuzzleLeftSocket.Visible = fullDetail;

		if (PrimaryMuzzleRightSocket != null)
			PrimaryMuzzleRightSocket.Visible = fullDetail;

		if (SecondaryWingLeftSocket != null)
			SecondaryWingLeftSocket.Visible = fullDetail;

		if (SecondaryWingRightSocket != null)
			SecondaryWingRightSocket.Visible = fullDetail;
	}

	/// <summary>
	/// Binds typed mount references from the constructed visual hull.
	/// </summary>
	private void BindSockets(Node3D hull)
	{
		// Passing false for owned also matches nodes built in code without an owner; a missing
		// name or a node that is not a Marker3D yields null.
		HullBodySocket = hull.FindChild("HullBodySocket", true, false) as Marker3D;
		ArticulatedTurretSocket = hull.FindChild("ArticulatedTurretSocket", true, false) as Marker3D;
		PrimaryMuzzleLeftSocket = hull.FindChild("PrimaryMuzzleLeftSocket", true, false) as Marker3D;
		PrimaryMuzzleRightSocket = hull.FindChild("PrimaryMuzzleRightSocket", true, false) as Marker3D;
		SecondaryWingLeftSocket = hull.FindChild("SecondaryWingLeftSocket", true, false) as Marker3D;
		SecondaryWingRightSocket = hull.FindChild("SecondaryWingRightSocket", true, false) as Marker3D;
		ThrusterExhaustSocket = hull.FindChild("ThrusterExhaustSocket", true, false) as Marker3D;
	}
}
