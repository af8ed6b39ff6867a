/*
 * Tests level scripts one at a time: the sprite-sheet animator, text centering and scaling, the
 * bat, the ramp variants and the spring helpers. Each test builds only the components a script
 * reads, often on an inactive object so the fields are set before the script wakes. It then
 * advances time with Frames and checks positions, rotations, flags and the sounds recorded by
 * Scene's audio source.
 */
using System;
using ReadySprings;
using UnityEngine;
using Xunit;

public class SceneScriptsTests : Scene
{
	/// <summary>
	/// Float comparison with an absolute tolerance of 0.01 that prints both values on failure.
	/// </summary>
	static void Near (float expected, float actual) { Assert.True(Math.Abs(expected - actual) < 0.01f, expected + " != " + actual); }

	static GameObject Inactive ()
	{
		GameObject go = new GameObject();
		go.SetActive(false);
		return go;
	}

	[Fact]
	public void SpriteSheetSteps_HidesAfterLastCell_DeactivatesPast07s_AndReplays ()
	{
		// At 16 fps each 0.0625 s frame shows the next cell of a three-by-three sheet. Frame n
		// shows cell n-1 at x = column/3 and y = (2 - row)/3: frame 3 gives cell 2 at (2/3, 2/3),
		// and frame 5 gives cell 4 at (1/3, 1/3).
		GameObject go = Inactive();
		SpriteSheetAnimation sheet = go.AddComponent<SpriteSheetAnimation>();
		sheet.rend = go.AddComponent<Renderer>();
		sheet.fps = 16;
		go.SetActive(true);
		Material mat = sheet.rend.material;

		Frames(3, 0.0625f);
		Near(2 / 3f, mat.GetTextureOffset("_MainTex").x);
		Near(2 / 3f, mat.GetTextureOffset("_MainTex").y);
		Near(1 / 3f, mat.GetTextureScale("_MainTex").x);
		Frames(2, 0.0625f);
		Near(1 / 3f, mat.GetTextureOffset("_MainTex").x);
		Near(1 / 3f, mat.GetTextureOffset("_MainTex").y);
		// Nine frames use up the nine cells and hide the renderer; the object itself is
		// deactivated by the eighteenth frame.
		Frames(4, 0.0625f);
		Assert.False(sheet.rend.enabled);
		Assert.True(go.activeSelf);
		Frames(9, 0.0625f);
		Assert.False(go.activeSelf);

		// Reactivating restarts from the first cell with the renderer enabled.
		go.SetActive(true);
		Frames(1, 0.0625f);
		Assert.True(sheet.rend.enabled);
		Near(0, mat.GetTextureOffset("_MainTex").x);
	}

	[Fact]
	public void TextCenteringPutsIconBeforeOrAfterText_AndScalerSizesBackground ()
	{
		// With the text at x = 1 and an icon offset of 0.1, the icon lands at 0.7 on the left and
		// 1.3 on the right, symmetric about the text. The background scale of 0.8 matches four
		// characters times the 0.2 multiplier.
		GameObject go = Inactive();
		go.AddComponent<TextMesh>().text = "1234";
		go.AddComponent<Renderer>();
		go.transform.position = new Vector3(1, 0, 0);
		TextCentering centering = go.AddComponent<TextCentering>();
		centering.icon = new GameObject().transform;
		centering.icon_offset = 0.1f;
		TextScaler scaler = go.AddComponent<TextScaler>();
		scaler.bg_for_scale = new GameObject().transform;
		scaler.scale_multiplier = 0.2f;
		// Activation runs both scripts' setup, so centering and scaling are done without a frame.
		go.SetActive(true);
		Near(0.7f, centering.icon.position.x);
		Near(0.8f, scaler.bg_for_scale.localScale.x);

		centering.icon_align = TextCentering.IconAlign.Right;
		// Changing the alignment takes effect only through an explicit Centering call.
		centering.Centering();
		Near(1.3f, centering.icon.position.x);
	}

	[Fact]
	public void BatFliesUpAndTurnsOffAfter7s_AndWakesWhenVisible ()
	{
		TheBat bat = Add<TheBat>();
		bat.trans = bat.transform;
		bat.anim = bat.gameObject.AddComponent<Animator>();
		// After one second the bat is flying at y = 3; by eight seconds in total it has turned off
		// both its object and its script.
		Frames(2, 0.5f);
		Assert.Equal("FLY", bat.anim.state);
		Near(3, bat.trans.position.y);
		Frames(14, 0.5f);
		Assert.False(bat.gameObject.activeSelf);
		Assert.False(bat.enabled);

		TheBatOnVisible onVisible = bat.gameObject.AddComponent<TheBatOnVisible>();
		onVisible.anim = bat.anim;
		onVisible.col = bat.gameObject.AddComponent<BoxCollider>();
		onVisible.anim.enabled = onVisible.col.enabled = false;
		// Coming into view must re-enable the animator and collider and start IDLE at a normalized
		// time between 0 and 0.75.
		bat.gameObject.AddComponent<Renderer>().BecomeVisible();
		Assert.True(onVisible.anim.enabled && onVisible.col.enabled);
		Assert.Equal("IDLE", onVisible.anim.state);
		Assert.InRange(onVisible.anim.normalizedTime, 0f, 0.75f);
	}

	[Fact]
	public void TramplinCrushesOnce_AndItsSticksAreRemovedLater ()
	{
		Tramplin t = Add<Tramplin>();
		t.plane = Add<Rigidbody>();
		Rigidbody body = Add<Rigidbody>();
		body.transform.position = new Vector3(0, 10, 0);
		t.plane.isKinematic = body.isKinematic = true;
		t.for_destroy = new[] { body };
		t.palki_destructor = Add<objDestructor>();
		t.palki_destructor.enabled = false;
		t.for_activate = Inactive();

		// The second call must add nothing, which the single WoodCrack sound confirms. The crush
		// frees both bodies, throws the body up at 90, enables the destructor and shows
		// for_activate.
		t.StartCrush();
		t.StartCrush();
		Assert.False(t.plane.isKinematic || body.isKinematic);
		Near(90, body.velocity.y);
		Assert.True(t.palki_destructor.enabled);
		Assert.True(t.for_activate.activeSelf);
		Assert.Equal(new[] { SoundScript.WoodCrack }, sound.played);
		GameObject sticks = t.palki_destructor.gameObject;
		Frames(4, 1);
		// Unity's overloaded == reports a destroyed object as null; the sticks are gone within
		// four seconds.
		Assert.True(sticks == null);
	}

	[Fact]
	public void BarrelTiltsOnlyWhileAnimatedDownTo300MinusMaxAngle ()
	{
		TramplinBarrel barrel = Add<TramplinBarrel>();
		barrel.plane = new GameObject().transform;
		barrel.plane.localRotation = Quaternion.Euler(300, 0, 0);
		// Without is_anim the plane stays at 300 degrees; with it, the plane tilts to 280 within
		// half a second and the script disables itself.
		Frames(2, 0.05f);
		Near(300, barrel.plane.localRotation.eulerAngles.x);

		barrel.is_anim = true;
		Frames(10, 0.05f);
		Near(280, barrel.plane.localRotation.eulerAngles.x);
		Assert.False(barrel.enabled);
	}

	/// <summary>
	/// Builds a circle ramp with one pooled big explosion on a CarController, activates it, and
	/// checks what both types share: the explosion is shown at expl_point and objects_for_destroy
	/// are destroyed.
	/// </summary>
	static TramplinCircle Circle (int type)
	{
		GameObject explosion = Inactive();
		SpriteSheetAnimation sheet = explosion.AddComponent<SpriteSheetAnimation>();
		sheet.rend = explosion.AddComponent<Renderer>();
		Add<CarController>().pull_expl_plus_big = new[] { explosion };
		TramplinCircle circle = Add<TramplinCircle>();
		// Starting disabled makes it observable whether Activate enables the script.
		circle.enabled = false;
		circle.tramplin_type = type;
		circle.platfrom_rotate = new GameObject().transform;
		circle.expl_point = new GameObject().transform;
		circle.expl_point.position = new Vector3(5, 0, 0);
		circle.objects_for_destroy = new[] { new GameObject() };
		circle.Activate();
		Assert.True(explosion.activeSelf);
		Near(5, explosion.transform.position.x);
		Assert.True(circle.objects_for_destroy[0] == null);
		return circle;
	}

	[Fact]
	public void CircleType1ExplodesAndSwingsPlatformTo105_Type2SnapsTo133 ()
	{
		TramplinCircle circle = Circle(1);
		Assert.True(circle.enabled);
		Frames(20, 0.05f);
		// Rotating up by the platform rotation gives its tilt about x: after one second type 1 has
		// swung to 105 degrees, and by 2.5 seconds it has stopped.
		Vector3 up = circle.platfrom_rotate.rotation * Vector3.up;
		Near((float)Math.Cos(105 * Mathf.Deg2Rad), up.y);
		Near((float)Math.Sin(105 * Mathf.Deg2Rad), up.z);
		Frames(30, 0.05f);
		Assert.False(circle.enabled);

		// Type 2 stays disabled and snaps straight to -133.6 degrees; each circle played one
		// Explosion sound.
		circle = Circle(2);
		Assert.False(circle.enabled);
		up = circle.platfrom_rotate.rotation * Vector3.up;
		Near((float)Math.Cos(-133.6 * Mathf.Deg2Rad), up.y);
		Assert.Equal(new[] { SoundScript.Explosion, SoundScript.Explosion }, sound.played);
	}

	[Fact]
	public void JumperDestroysBombsAndLaunchesPlatform ()
	{
		TramplinJumper jumper = Add<TramplinJumper>();
		jumper.platform = new GameObject();
		jumper.bombs = new[] { new GameObject() };
		// Activation destroys the bombs and gives the platform a Rigidbody with mass 100,
		// interpolation and an upward speed of 5.
		jumper.Activate();
		Assert.True(jumper.bombs[0] == null);
		Rigidbody rb = jumper.platform.GetComponent<Rigidbody>();
		Assert.Equal(100, rb.mass);
		Assert.Equal(RigidbodyInterpolation.Interpolate, rb.interpolation);
		Near(5, rb.velocity.y);
	}

	[Fact]
	public void SpringsDriveTheirValueToTheDesiredOne ()
	{
		SpringVec3 spring = new SpringVec3();
		Vector3 value = new Vector3(), desired = new Vector3(1, 2, 3);
		// Integrating for 300 steps of 0.01, three seconds in all, must bring the value to the
		// target's y = 2.
		for (int i = 0; i < 300; i++)
			value = value + spring.Update(desired, value, 0.01f) * 0.01f;
		Near(2, value.y);

		SpringDirVec3 dir = new SpringDirVec3();
		Vector3 forward = Vector3.right;
		for (int i = 0; i < 300; i++)
		{
			// The directional spring returns an angular velocity; crossing it with forward and
			// renormalising turns right towards up.
			forward = forward + Vector3.Cross(dir.Update(Vector3.up, forward, 0.01f), forward) * 0.01f;
			forward = forward / forward.magnitude;
		}
		Near(1, forward.y);
	}

	[Fact]
	public void AngleSpringTakesTheShortWayRound_InRadiansWhenAsked ()
	{
		Vector3 from = new Vector3(350, 0, 0), to = new Vector3(10, 0, 0);
		// From 350 to 10 the short way round is +20 degrees rather than -340; 20 * 100 * 0.01
		// equals 20, and radianOutput gives the same 20 degrees in radians.
		Near(20 * 100 * 0.01f, new SpringAngVec3().Update(to, from, 0.01f).x);
		Near(20 * Mathf.Deg2Rad, new SpringAngVec3 { radianOutput = true }.Update(to, from, 0.01f).x);
	}
}
