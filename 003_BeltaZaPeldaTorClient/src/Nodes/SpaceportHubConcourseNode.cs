/*
 * Builds a first-person spaceport concourse scene: on ready it lays out the architecture, a
 * drydock display at the landing pad, kiosks, four district stations, lighting and sound, and then
 * spawns the pilot. The RPG coordinator is created during the district-station step, before the
 * pilot that receives it is spawned. While no launch has succeeded, each physics tick compares the
 * pilot's distance to the pad. A pilot within 2.5 units launches automatically, and pressing E
 * launches from within 12 units; either way the docking coordinator is asked to board and launch.
 * A successful launch raises an event that swaps in a flight session scene and frees the hub.
 */
using System;
using Godot;
using BeltaZa.PeldaTor.Client;
using BeltaZa.PeldaTor.Client.Nodes.Hubs;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Zones;
using BeltaZa.PeldaTor.Core.Hubs;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Client.Nodes
{
    /// <summary>
    /// First-person spaceport concourse interior.
    /// Builds the concourse architecture, drydock turntable, commerce kiosks, district stations, atmosphere and pilot,
    /// and requests a launch into the hub's flight zone from the landing pad.
    /// </summary>
    public partial class SpaceportHubConcourseNode : Node3D
    {
        /// <summary>
        /// Wrapped into a SpaceportHubId by HubId and used as the key for the catalog, layout and
        /// atmosphere lookups.
        /// </summary>
        [Export] public uint HubIdValue { get; set; } = 10u;
        [Export] public ZoneFaction Faction { get; set; } = ZoneFaction.BeltaZaDirectorate;
        /// <summary>
        /// Compared with the pilot's Position, which is local to this node because the pilot is
        /// added as its child, so this point is in the concourse's local space too.
        /// </summary>
        [Export] public Vector3 LandingPadPoint { get; set; } = new Vector3(0, 1, 0);
        [Export] public Vector3 PilotSpawnPoint { get; set; } = new Vector3(6, 0.5f, 0);

        public SpaceportHubId HubId => new SpaceportHubId(HubIdValue);

        public PilotCharacterNode PilotNode => _pilotNode;
        public HubDrydockTurntableNode DrydockTurntable => _drydockTurntable;
        public HubWarRoomHolotableNode WarRoomHolotable => _warRoomHolotable;
        public HubFiringRangeBayNode FiringRangeBay => _firingRangeBay;
        public HubRefineryEnchantQuarterNode RefineryQuarter => _refineryQuarter;
        public HubSquadronKillboardNode SquadronKillboard => _squadronKillboard;
        public HubAtmosphereLightingNode AtmosphereLighting => _atmosphereLighting;
        public HubAmbientSoundscapeNode AmbientSoundscape => _ambientSoundscape;
        /// <summary>The pilot's RPG state, shared by the quest journal and the station screens.</summary>
        public PilotRpgCoordinator RpgCoordinator => _rpgCoordinator;

        /// <summary>
        /// These fields stay null until _Ready builds them, which is why the input and physics
        /// handlers null-check the pilot and the stations.
        /// </summary>
        private PilotCharacterNode _pilotNode = null!;
        private HubDrydockTurntableNode _drydockTurntable = null!;
        private HubWarRoomHolotableNode _warRoomHolotable = null!;
        private HubFiringRangeBayNode _firingRangeBay = null!;
        private HubRefineryEnchantQuarterNode _refineryQuarter = null!;
        private HubSquadronKillboardNode _squadronKillboard = null!;
        private HubAtmosphereLightingNode _atmosphereLighting = null!;
        private HubAmbientSoundscapeNode _ambientSoundscape = null!;
        private PilotRpgCoordinator _rpgCoordinator = null!;

        /// <summary>
        /// Set from the return value of TriggerLaunchSequence, so a failed attempt leaves it false
        /// and the auto-trigger retries on the next physics tick.
        /// </summary>
        private bool _launchTriggered;

        /// <summary>
        /// _Ready subscribes LaunchIntoFlightZone to this event, and TriggerLaunchSequence raises
        /// it on a successful board-and-launch.
        /// </summary>
        public event EventHandler<LaunchAirspaceEventArgs>? LaunchAirspaceRequested;

        public override void _Ready()
        {
            BuildConcourseArchitecture();
            BuildDrydockTurntableStation();
            HubCommerceKioskBuilder.BuildConcourseBrokersAndKiosks(this, Faction);
            // Must run before SpawnPilotCharacter, because this step creates the _rpgCoordinator
            // that the pilot is given at construction.
            BuildFunctionalDistrictStations();
            BuildAtmosphereAndSoundscape();
            SpawnPilotCharacter();
            LaunchAirspaceRequested += (_, launch) => LaunchIntoFlightZone(launch);
        }

        // The flight session replaces the hub as the current scene, in the same tree, and loads
        // the launch zone with the launch kinematics once it has entered the tree and is ready.
        private void LaunchIntoFlightZone(LaunchAirspaceEventArgs launch)
        {
            SceneTree tree = GetTree();
            var session = new UniverseZoneSessionNode { Name = nameof(UniverseZoneSessionNode) };
            tree.Root.AddChild(session);
            tree.CurrentScene = session;
            session.LoadZone(launch.FlightZoneId, launch.LaunchKinematics);
            // QueueFree defers deletion to the end of the frame, so the input or physics handler
            // that raised the launch event returns before the hub is freed.
            QueueFree();
        }

        public override void _PhysicsProcess(double delta)
        {
            if (!_launchTriggered && _pilotNode != null)
            {
                float distToPad = _pilotNode.Position.DistanceTo(LandingPadPoint);
                // Example: a pilot at (1.5, 1, 2) is exactly 2.5 from the default pad point (0, 1,
                // 0) and triggers the launch.
                if (distToPad <= 2.5f)
                {
                    _launchTriggered = TriggerLaunchSequence();
                }
            }
        }

        public override void _UnhandledInput(InputEvent @event)
        {
            // Echo events from a held key are ignored, so each press acts once.
            if (@event is InputEventKey keyEvent && keyEvent.Pressed && !keyEvent.Echo)
            {
                switch (keyEvent.PhysicalKeycode)
                {
                    case Key.E:
                        // The manual range is wider than the 2.5 auto-trigger: from the default
                        // spawn (6, 0.5, 0) the pad is about 6.02 away, so E launches right away,
                        // while walking needs to get much closer. This branch does not check
                        // _launchTriggered.
                        if (_pilotNode != null && _pilotNode.Position.DistanceTo(LandingPadPoint) <= 12.0f)
                        {
                            _launchTriggered = TriggerLaunchSequence();
                        }
                        break;
                    case Key.F:
                        _firingRangeBay?.CycleAndExecuteCalibrationPreset();
                        break;
                    case Key.G:
                        _refineryQuarter?.CycleAndTriggerEnchantSurge();
                        break;
                    case Key.T:
                        // The killboard station receives the pilot node itself, so the transit can
                        // act on the pilot.
                        _squadronKillboard?.TryExecuteFastTransit(_pilotNode);
                        break;
                }
            }
        }

        public bool TriggerLaunchSequence()
        {
            // A hub missing from the catalog, or a null entry, gives no launch, and no event is
            // raised.
            if (!SpaceportHubCatalog.TryGetHub(HubId, out var hub) || hub == null) return false;

            // A new coordinator is made and docked to this hub on every attempt. Its kinematics
            // and target zone go out through the event unchanged.
            var coordinator = new DockingTransitionCoordinator();
            coordinator.SetHubDocked(hub);

            if (coordinator.TryBoardAndLaunch(out FlightKinematics playerKinematics, out uint targetZoneId))
            {
                LaunchAirspaceRequested?.Invoke(this, new LaunchAirspaceEventArgs(targetZoneId, playerKinematics));
                return true;
            }
            return false;
        }

        private void SpawnPilotCharacter()
        {
            _pilotNode = new PilotCharacterNode
            {
                Name = "PilotCharacterConcourse",
                Position = PilotSpawnPoint,
                FallbackGroundElevationMeters = 0.0f,
                RpgCoordinator = _rpgCoordinator
            };
            AddChild(_pilotNode);
        }

        // --- Enterable Real 3D First-Person Concourse Architecture ---
        private void BuildConcourseArchitecture()
        {
            // Hubs without a blueprint fall back to the AeroBaseApex layout.
            if (!HubConcourseLayoutBlueprint.TryGetBlueprint(HubId, out var layout) || layout == null)
            {
                layout = HubConcourseLayoutBlueprint.AeroBaseApex;
            }

            // The layout's hex colors are parsed once here and passed to the floorplan builder.
            // BuildConcourse reads the layout directly.
            Color pColor = HubConcourseArchitectureBuilder.ColorFromRgbHex(layout.PrimaryHexColor);
            Color aColor = HubConcourseArchitectureBuilder.ColorFromRgbHex(layout.AccentHexColor);

            HubConcourseArchitectureBuilder.BuildConcourse(this, layout);
            HubFloorplanArchitectureBuilder.BuildFloorplanAndTraderRows(this, HubId, pColor, aColor);
        }

        private void BuildDrydockTurntableStation()
        {
            // If the hub is not in the catalog, the turntable targets zone 10.
            uint targetZone = SpaceportHubCatalog.TryGetHub(HubId, out var hub) && hub != null ? hub.FlightZoneId : 10u;
            // Every faction shows the Interceptor fighter frame.
            FrameRole starterFrameRole = FrameRole.Interceptor;

            // The turntable sits on the landing pad point, the same point that the launch distance
            // checks use.
            _drydockTurntable = new HubDrydockTurntableNode
            {
                Name = "DrydockTurntableStation",
                Position = LandingPadPoint,
                DisplayedRole = starterFrameRole,
                DisplayedFaction = Faction,
                DisplayedUpgradeRank = 12,
                TargetFlightZoneId = targetZone
            };
            AddChild(_drydockTurntable);
        }

        private void BuildFunctionalDistrictStations()
        {
            // One RPG coordinator backs every station screen the pilot opens, and the journal's
            // reward claims.
            _rpgCoordinator = PilotRpgCoordinator.CreateDefaultStarter(FrameRole.Interceptor);

            // The stations sit around the origin: the war room 28 units along negative z, the
            // firing range and refinery 38 units to either side on x, and the killboard at the
            // origin.
            _warRoomHolotable = new HubWarRoomHolotableNode
            {
                Name = "WarRoomHolotableStation",
                Position = new Vector3(0, 0, -28),
                Faction = Faction
            };
            AddChild(_warRoomHolotable);

            _firingRangeBay = new HubFiringRangeBayNode
            {
                Name = "FiringRangeGalleryStation",
                Position = new Vector3(38, 0, 0),
                Faction = Faction
            };
            AddChild(_firingRangeBay);

            _refineryQuarter = new HubRefineryEnchantQuarterNode
            {
                Name = "RefineryEnchantQuarterStation",
                Position = new Vector3(-38, 0, 0),
                Faction = Faction
            };
            AddChild(_refineryQuarter);

            _squadronKillboard = new HubSquadronKillboardNode
            {
                Name = "SquadronAndTransitStation",
                Position = Vector3.Zero,
                Faction = Faction
            };
            AddChild(_squadronKillboard);
        }

        private void BuildAtmosphereAndSoundscape()
        {
            // One profile drives both lighting and sound, falling back to AeroBaseApex when the
            // hub has none.
            if (!HubAtmosphereProfile.TryGetProfile(HubId, out var profile))
            {
                profile = HubAtmosphereProfile.AeroBaseApex;
            }

            _atmosphereLighting = new HubAtmosphereLightingNode { Name = "HubAtmosphereLighting", Profile = profile };
            AddChild(_atmosphereLighting);

            _ambientSoundscape = new HubAmbientSoundscapeNode { Name = "HubAmbientSoundscape", Profile = profile };
            AddChild(_ambientSoundscape);
        }
    }
}
