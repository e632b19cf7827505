using System;
using Godot;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Visuals;
using BeltaZa.PeldaTor.Core.Zones;
using BeltaZa.PeldaTor.Client.Hud;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

/// <summary>
/// Procedural Assembly / Drydock Turntable.
/// Hub turntable & gantry platform:
/// - Slowly rotating upper drydock platform showcasing currently equipped ship frame role
/// - Mounts equipped Gun Pod barrels tinted by Weapon Upgrade Rank
/// - Faction color matching (Drop Zone V security cyan, Moorkroft industrial red)
/// </summary>
public partial class HubDrydockTurntableNode : Node3D
{
	public FrameRole DisplayedRole { get; set; }
	public ZoneFaction DisplayedFaction { get; set; } = ZoneFaction.DropZoneVSecurity;
	public byte DisplayedUpgradeRank { get; set; } = 10;
	public uint TargetFlightZoneId { get; set; } = 10;

	public const float TurntableRotationRadPerSec = 0.25f;

	private Node3D _turntablePlatform;
	private ModularFrameVisualRigNode _frameVisualRig;
	private OmniLight3D _upgradeAuraLight;
	private Label3D _loadoutReadoutLabel;

	public override void _Ready()
	{
		BuildDrydockGantryAndTurntable();
		ApplyLoadoutVisuals(DisplayedRole, DisplayedFaction, DisplayedUpgradeRank);
	}

	public override void _Process(double delta)
	{
		// Rotate the upper turntable platform slowly around the center vertical axis (Y)
		if (_turntablePlatform != null)
		{
			// Delta is in seconds, so at 0.25 rad/s one full turn takes about 25 seconds.
			_turntablePlatform.RotateY((float)(TurntableRotationRadPerSec * delta));
		}
	}

	/// <summary>
	/// Applies dynamic frame class mesh, faction colors, and upgrade barrel scale.
	/// </summary>
	public void ApplyLoadoutVisuals(FrameRole role, ZoneFaction faction, byte weaponUpgradeRank)
	{
		DisplayedRole = role;
		DisplayedFaction = faction;
		DisplayedUpgradeRank = weaponUpgradeRank;

		// Before _Ready builds the scene the values are only stored, and _Ready applies them.
		// Setting the properties alone after _Ready changes nothing until this method is called
		// again.
		if (_turntablePlatform == null)
		{
			return;
		}

		// Every faction other than Moorkroft falls to Aeroframe, and this choice also sets the
		// palette index to 2 or 1 below and the label text.
		var doctrine = faction == ZoneFaction.MoorkroftIndustrial ? FactionDoctrine.SovereignSyndicate : FactionDoctrine.BeltaZaDirectorate;
		ushort modelId = role switch
		{
			_ => 101,
		};

		var appearance = new FrameVisualAppearance(
			role,
			doctrine,
			modelId,
			(ushort)(faction == ZoneFaction.MoorkroftIndustrial ? 2 : 1),
			201,
			301,
			weaponUpgradeRank,
			1,
			1);

		// The rig is created once and reused. Later calls only update its appearance, so it
		// rotates with the platform as its child.
		if (_frameVisualRig == null)
		{
			_frameVisualRig = new ModularFrameVisualRigNode
			{
				Name = "ParkedFrameVisualRig",
				Position = new Vector3(0.0f, 1.65f, 0.0f),
			};
			_turntablePlatform.AddChild(_frameVisualRig);
		}

		_frameVisualRig.UpdateAppearance(appearance);
		// Pods go on after UpdateAppearance so they are attached to the sockets of the rig's
		// current appearance.
		AttachHardpointWeaponPods(_frameVisualRig, faction, weaponUpgradeRank);

		if (_upgradeAuraLight != null)
		{
			Color auraColor = ResolveUpgradeColor(faction, weaponUpgradeRank);
			_upgradeAuraLight.LightColor = auraColor;
			// The aura brightness is a step at rank 10, not a ramp: 9 gives 1.1 and 10 gives 2.4.
			// The pod emission uses the same threshold.
			_upgradeAuraLight.LightEnergy = weaponUpgradeRank >= 10 ? 2.4f : 1.1f;
		}

		if (_loadoutReadoutLabel != null)
		{
			string factionLabel = doctrine == FactionDoctrine.SovereignSyndicate ? "COMBAT RIG" : "AEROFRAME";
			_loadoutReadoutLabel.Text = $"DRYDOCK TURNTABLE // {factionLabel}: {role.ToString().ToUpperInvariant()} [+{weaponUpgradeRank}]\n" +
			                             $"CATAPULT LAUNCH READY -> AIRSPACE ZONE {TargetFlightZoneId} (PRESS [E] OR APPROACH PAD)";
		}
	}

	private void BuildDrydockGantryAndTurntable()
	{
		// 1. Ground center stationary dock rings base
		var baseRing = new MeshInstance3D
		{
			Name = "DrydockCradleBaseRing",
			Position = new Vector3(0.0f, 0.05f, 0.0f),
		};
		// The base ring, turntable and light read the faction and rank once at build time. Later
		// calls to ApplyLoadoutVisuals recolour only the aura light and the weapon pods, not these
		// materials.
		var ringMat = new StandardMaterial3D
		{
			AlbedoColor = new Color(0.06f, 0.09f, 0.14f, 1.0f),
			Metallic = 0.90f,
			Roughness = 0.32f,
			EmissionEnabled = true,
			Emission = ResolveUpgradeColor(DisplayedFaction, DisplayedUpgradeRank) * 0.45f,
			EmissionEnergyMultiplier = 0.8f,
		};
		baseRing.Mesh = new CylinderMesh
		{
			TopRadius = 8.4f,
			BottomRadius = 8.8f,
			Height = 0.12f,
			Material = ringMat,
		};
		AddChild(baseRing);

		// 2. Rotating upper turntable platform disk
		_turntablePlatform = new Node3D
		{
			Name = "TurntablePlatform",
			Position = new Vector3(0.0f, 0.14f, 0.0f), // sits atop base ring
		};

		var turntableMat = new StandardMaterial3D
		{
			AlbedoColor = new Color(0.10f, 0.14f, 0.22f, 1.0f),
			Metallic = 0.92f,
			Roughness = 0.25f,
			EmissionEnabled = true,
			Emission = ResolveUpgradeColor(DisplayedFaction, DisplayedUpgradeRank),
			EmissionEnergyMultiplier = 1.15f,
		};

		_turntablePlatform.AddChild(new MeshInstance3D
		{
			Name = "RotatingTurntableCylinder",
			Mesh = new CylinderMesh
			{
				TopRadius = 6.8f,
				BottomRadius = 7.1f,
				Height = 0.18f,
				Material = turntableMat,
			}
		});

		// Add equipped modular flight clamps and frame mounts on the turntable
		AttachModularProp(_turntablePlatform, "Prop_Clamp", new Vector3(-3.2f, 0.1f, -2.5f), 0.0f);
		// The clamps on the right side are turned by pi so they face the clamps on the left across
		// the frame.
		AttachModularProp(_turntablePlatform, "Prop_Clamp", new Vector3(3.2f, 0.1f, -2.5f), Mathf.Pi);
		AttachModularProp(_turntablePlatform, "Prop_Clamp", new Vector3(-3.2f, 0.1f, 2.5f), 0.0f);
		AttachModularProp(_turntablePlatform, "Prop_Clamp", new Vector3(3.2f, 0.1f, 2.5f), Mathf.Pi);

		// The platform is added after its props so it enters the tree with its children already in
		// place.
		AddChild(_turntablePlatform);

		// 3. Dockside Gantry / Support Pylons (stationary modular structural posts)
		AttachModularProp(this, "Column_MetalSupport", new Vector3(-7.5f, 0.0f, -4.5f), 0.0f);
		AttachModularProp(this, "Column_MetalSupport", new Vector3(7.5f, 0.0f, -4.5f), Mathf.Pi);

		// 4. Electrical cable conduits running along the floor/gantry
		AttachModularProp(this, "Prop_Cable_1", new Vector3(-6.2f, 0.05f, 2.0f), 0.4f);
		AttachModularProp(this, "Prop_Cable_3", new Vector3(6.2f, 0.05f, 0.0f), -0.3f);

		// Floor lights spotlighting the turntable
		AttachModularProp(this, "Prop_Light_Floor", new Vector3(0.0f, 0.1f, -7.6f), 0.0f);
		AttachModularProp(this, "Prop_Light_Floor", new Vector3(0.0f, 0.1f, 7.6f), Mathf.Pi);

		// 5. Dynamic aura light matching upgrade rank intensity
		_upgradeAuraLight = new OmniLight3D
		{
			Name = "DrydockFrameAuraLight",
			Position = new Vector3(0.0f, 2.8f, 0.0f),
			OmniRange = 14.0f,
			LightColor = ResolveUpgradeColor(DisplayedFaction, DisplayedUpgradeRank),
			LightEnergy = 1.5f,
		};
		AddChild(_upgradeAuraLight);

		// 6. Loadout dynamic 3D Label
		_loadoutReadoutLabel = new Label3D
		{
			Name = "CatapultLaunchLabel",
			Position = new Vector3(0.0f, 4.6f, 0.0f),
		};
		TacticalNameplateStyle.ApplyStyle(_loadoutReadoutLabel, 16, new Color(1.0f, 0.85f, 0.20f, 1.0f));
		AddChild(_loadoutReadoutLabel);
	}

	private static void AttachHardpointWeaponPods(ModularFrameVisualRigNode rig, ZoneFaction faction, byte upgradeRank)
	{
		var barrelColor = ResolveUpgradeColor(faction, upgradeRank);
		// A single material instance is shared by all four pods, so changing it would recolour
		// every pod together.
		var barrelMat = new StandardMaterial3D
		{
			AlbedoColor = new Color(0.16f, 0.20f, 0.28f, 1.0f),
			Metallic = 0.90f,
			Roughness = 0.22f,
			EmissionEnabled = true,
			Emission = barrelColor,
			EmissionEnergyMultiplier = upgradeRank >= 10 ? 2.2f : 0.9f,
		};

		// Mount left and right primary gun pods onto Muzzle Sockets
		AttachBarrelToSocket(rig.PrimaryMuzzleLeftSocket, "LeftPrimaryGunPod", new Vector3(0.18f, 0.18f, 1.35f), barrelMat);
		AttachBarrelToSocket(rig.PrimaryMuzzleRightSocket, "RightPrimaryGunPod", new Vector3(0.18f, 0.18f, 1.35f), barrelMat);

		// Mount left and right secondary missile pods to Wing Sockets
		AttachBarrelToSocket(rig.SecondaryWingLeftSocket, "LeftSecondaryMissilePod", new Vector3(0.45f, 0.32f, 1.5f), barrelMat);
		AttachBarrelToSocket(rig.SecondaryWingRightSocket, "RightSecondaryMissilePod", new Vector3(0.45f, 0.32f, 1.5f), barrelMat);
	}

	private static void AttachBarrelToSocket(Marker3D socket, string name, Vector3 size, Material material)
	{
		// A rig without this socket simply shows no pod there.
		if (socket == null)
		{
			return;
		}

		// Only a direct child with this exact name is replaced, so repeated loadout applies swap
		// the pod instead of stacking copies. QueueFree defers freeing, so the old pod is detached
		// first so the new one can take its name.
		var existing = socket.FindChild(name, false, false);
		if (existing != null)
		{
			socket.RemoveChild(existing);
			existing.QueueFree();
		}

		socket.AddChild(new MeshInstance3D
		{
			Name = name,
			Mesh = new BoxMesh
			{
				Size = size,
				Material = material,
			}
		});
	}

	private void AttachModularProp(Node3D parent, string key, Vector3 pos, float yaw)
	{
		var prop = HubModularPrefabBuilder.TryCreateByKey(key, pos, yaw, DisplayedFaction);
		// Keys the prefab builder does not know produce no prop, and nothing is added for them.
		if (prop != null)
		{
			parent.AddChild(prop);
		}
	}

	private static Color ResolveUpgradeColor(ZoneFaction faction, byte rank)
	{
		// Rank >= 13 is legendary -> gold
		if (rank >= 13)
		{
			return new Color(1.0f, 0.72f, 0.18f, 1.0f);
		}

		// A faction left at the enum default gets green, ahead of the crimson check, so this
		// branch needs to stay before the faction tests.
		if (faction == default(ZoneFaction))
		{
			return new Color(0.00f, 0.90f, 0.46f, 1.0f);
		}

		if (faction == ZoneFaction.MoorkroftIndustrial)
		{
			return new Color(1.0f, 0.23f, 0.19f, 1.0f); // warning crimson
		}

		return new Color(0.00f, 0.94f, 1.00f, 1.0f); // security cyan
	}
}
