/*
 * Checks level-building tools in standalone scenes with no GameMaster flow: static marking after
 * lightmapping, culling of mesh faces hidden by neighbouring blocks, exit detection, sub-level
 * loading and the bounds and snapping of movable objects. Cube builds a minimal mesh with one
 * normal per face so that culling can be counted in triangles. The movable test drives StartMove,
 * MoveObject and StopMove directly with screen positions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Level tools: static flags, internal face removal, exits, sub-level loading and movable blocks
/// </summary>
public class LevelToolsTests : GameTest
{
	// A cube whose six faces (two triangles each) face +x, -x, +y, -y, +z, -z
	static Mesh Cube()
	{
		// Each face gets four vertices sharing its normal, 24 in all; the face order matters
		// because face 0 (+x) uses indices 0 to 3.
		Vector3[] faces = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
		Mesh mesh = new Mesh { normals = faces.SelectMany(n => Enumerable.Repeat(n, 4)).ToArray() };
		// Two triangles per face give 6 × 6 = 36 indices.
		mesh.SetTriangles(Enumerable.Range(0, 6).SelectMany(f => new[] { 4 * f, 4 * f + 1, 4 * f + 2, 4 * f, 4 * f + 2, 4 * f + 3 }).ToArray(), 0);
		return mesh;
	}

	[Fact]
	public void LevelToolsMarkStaticsCullInternalFacesAndFindExits()
	{
		LevelObject block = null, neighbour = null, lift = null;
		LoadStandalone(() =>
		{
			GameObject level = Scenes.LevelRoot();
			Scenes.Rig(level);
			block = Scenes.Block(Vector3.zero, level.transform);
			neighbour = Scenes.Block(new Vector3(1, 0, 0), level.transform);
			lift = Scenes.Block(new Vector3(0, 0, 5), level.transform);
			lift.IsMovable = true;
			// The lift is movable and inactive, and it must not be marked static.
			lift.gameObject.SetActive(false);
			block.IsExit = true;
			// The ExitDir child, one unit up, marks the block's top as the exit.
			Scenes.Make("ExitDir", block.transform, Vector3.up);
		});
		Find<LevelManager>().PostLightmapping();
		Assert.True(block.gameObject.isStatic && neighbour.gameObject.isStatic);
		Assert.False(lift.gameObject.isStatic);

		block.gameObject.AddComponent<MeshFilter>().sharedMesh = Cube();
		// Both blocks get an OriginalMesh so the culling can compare each block with its
		// neighbour.
		neighbour.OriginalMesh = block.OriginalMesh = Cube();
		block.RemoveInternalFaces();
		int[] triangles = block.GetComponent<MeshFilter>().sharedMesh.GetTriangles(0);
		// The neighbour at +x hides face 0, so 36 − 6 = 30 indices remain and index 0 is no longer
		// used.
		Assert.Equal(30, triangles.Length);
		Assert.DoesNotContain(0, triangles);

		Assert.True(block.IsOnExit(new Vector3(0, 0.5f, 0)));
		// Only the point above the block's centre counts as on the exit; half a unit off does not.
		Assert.False(block.IsOnExit(new Vector3(0.5f, 0.5f, 0)));
		Assert.False(neighbour.IsOnExit(new Vector3(1, 0.5f, 0)));
	}

	[Fact]
	public void SubLevelLoadsOnlyWhenNamed()
	{
		Boot();
		LoadSubLevelObject sub = Scenes.Add<LoadSubLevelObject>("Sub", null);
		// With no sub-level named, loading stays on the startup scene.
		sub.LoadSubLevel();
		Step();
		Assert.Equal(1, Application.loadedLevel);
		sub.SubLevelToLoad = "Credits";
		sub.LoadSubLevel();
		Step();
		Assert.Equal(23, Application.loadedLevel);
	}

	[Fact]
	public void MovableDragsWithinBoundsAndRotatesWithSnap()
	{
		MovableLevelObject slider = null, depthSlider = null, turner = null;
		LoadStandalone(() =>
		{
			Scenes.Rig(Scenes.LevelRoot());
			// On a rail away from the origin, with nothing to rotate
			slider = Scenes.Add<MovableLevelObject>("Slider", Scenes.Make("Rail", null, new Vector3(5, 0, 0)).transform);
			// Allows 2 units along local x; the rail puts the slider at x = 5 in the world, so the
			// check is on local position.
			slider.AllowMove = new Vector3(2, 0, 0);
			depthSlider = Scenes.Add<MovableLevelObject>("DepthSlider", null);
			depthSlider.transform.position = new Vector3(0, 0, 3);
			depthSlider.AllowMove = new Vector3(0, 0, -1);
			// Each pixel of drag moves this slider 0.01, so a 30 px step moves it 0.3.
			depthSlider.MoveMapping = 0.01f;
			turner = Scenes.Add<MovableLevelObject>("Turner", null);
			turner.MoveType = MovableLevelObject.MovableType.Rotatable;
			turner.AllowMove = new Vector3(0, 1, 0);
			turner.RotateObject = turner.transform;
		});
		slider.StartMove(new Vector2(400, 300));
		for (int i = 1; i <= 6; i++)
			slider.MoveObject(new Vector2(400 + i * 10, 300));
		slider.StopMove();
		// The drag ends at 2.4, past the 2-unit allowance.
		Assert.Equal(2.4f, slider.transform.localPosition.x, 3);
		Step();
		// A single frame after StopMove is enough for the slider to stop counting as an
		// interaction.
		Assert.False(GameManager.instance.IsInteracting());

		// Along z too, the drag stops one step past the limit
		depthSlider.StartMove(new Vector2(400, 300));
		for (int i = 1; i <= 6; i++)
			depthSlider.MoveObject(new Vector2(400 - i * 30, 300));
		// 1.8 is 3 − 4 × 0.3: the fourth step is the first to pass the −1 limit, and the last one
		// taken.
		Assert.Equal(1.8f, depthSlider.transform.localPosition.z, 3);

		Vector2 centre = Camera.main.WorldToScreenPoint(turner.transform.position);
		turner.StartMove(centre + new Vector2(-100, 0));
		// Moving the finger from left of the centre to above it is a quarter turn: 90 degrees of
		// yaw.
		turner.MoveObject(centre + new Vector2(0, 100));
		Assert.Equal(90.0f, turner.transform.localRotation.eulerAngles.y, 1);
		turner.MoveObject(centre + new Vector2(100, 60));
		turner.StopMove();
		// After release the turner is still moving while it snaps.
		Assert.True(turner.Moving());
		Assert.True(RunUntil(() => !turner.Moving(), 60));
		// Past 90 the turner snaps on to 180.
		Assert.Equal(180.0f, turner.transform.localRotation.eulerAngles.y, 1);
	}
}
