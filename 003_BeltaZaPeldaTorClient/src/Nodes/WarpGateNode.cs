namespace BeltaZa.PeldaTor.Client.Nodes;

using Godot;

public partial class WarpGateNode : Area3D
{
}
