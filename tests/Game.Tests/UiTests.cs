using UnityEngine;
using Xunit;

// Pop-ups and screen transitions: Toaster, ProgressHandler and BaseController's slides, on HOTween and tk2d.
public class UiTests : GameTest
{
	// A minimal "Toaster" prefab: the sliding target and two layouts (0 with an icon, ONLYTEXT without).
	static void RegisterToasterPrefab()
	{
		EngineLoop.RegisterPrefab("Toaster", () =>
		{
			var go = new GameObject("Toaster");
			go.AddComponent<tk2dCameraAnchor>();
			var toaster = go.AddComponent<Toaster>();
			toaster.mTarget = Build.Go("Target", go.transform).transform;
			toaster.mHidePosition = new Vector3(0, 300, 0);
			toaster.mToastEaseDuration = 0.5f;
			toaster.mToastStayDuration = 1f;
			toaster.mToastLayoutList = new System.Collections.Generic.List<Toaster.ToastLayout>();
			foreach (string name in new[] { "Icon", "OnlyText" })
			{
				var layout = new Toaster.ToastLayout { mLayoutGO = Build.Go(name, toaster.mTarget) };
				var t = layout.mLayoutGO.transform;
				layout.mTitle = GameScene.Part<tk2dTextMesh>(t, "Title");
				layout.mLabel = GameScene.Part<tk2dTextMesh>(t, "Label");
				layout.mIcon = GameScene.Part<tk2dSprite>(t, "Icon");
				toaster.mToastLayoutList.Add(layout);
			}
			return go;
		});
	}

	// Toasts queue on one instance, each slides in from the hide position, stays and leaves, even while
	// the game is paused; the instance goes when the queue is empty and the next toast makes a new one.
	[Fact]
	public void Toaster_QueuedToastsShowInTurnThenTheToasterGoes()
	{
		TestEnv.Fresh();
		RegisterToasterPrefab();
		GameScene.Part<tk2dCamera>(null, "UICamera").gameObject.AddComponent<Camera>();
		Time.timeScale = 0f;

		Toaster.toast(new Toaster.ToastData { mTitle = "Achievement unlocked!", mDesc = "Run 1000 m", mSpriteName = "toast_run" });
		Toaster.toast(new Toaster.ToastData { mToastLayout = Toaster.ToastLayout.ONLYTEXT, mTitle = "Hint", mDesc = "Jump twice" });
		var toaster = Object.FindObjectOfType<Toaster>();
		Assert.Single(Object.FindObjectsOfType<Toaster>());
		EngineLoop.Step(1f / 30);

		var layouts = toaster.mToastLayoutList;
		Assert.True(layouts[0].mLayoutGO.activeSelf);
		Assert.False(layouts[1].mLayoutGO.activeSelf);
		Assert.Equal("Run 1000 m", layouts[0].mLabel.text);
		Assert.Equal("toast_run", layouts[0].mIcon.CurrentSprite.name);
		Assert.InRange(toaster.mTarget.localPosition.y, 100f, 299f);

		EngineLoop.Run(1f);
		Assert.Equal(0f, toaster.mTarget.localPosition.y, 2);
		Assert.True(TestEnv.RunUntil(() => layouts[1].mLayoutGO.activeSelf, 2f));
		Assert.False(layouts[0].mLayoutGO.activeSelf);
		Assert.Equal("Hint", layouts[1].mTitle.text);
		Assert.Equal("Jump twice", layouts[1].mLabel.text);

		Assert.True(TestEnv.RunUntil(() => toaster == null, 3f));
		Assert.Empty(Object.FindObjectsOfType<Toaster>());
		Toaster.toast(new Toaster.ToastData { mTitle = "Again", mDesc = "" });
		Assert.Single(Object.FindObjectsOfType<Toaster>());
	}

	// The busy indicator fades in with its overlay (or without it) and spins until hidden, then both hide.
	[Fact]
	public void ProgressHandler_ShowsSpinsAndHides()
	{
		TestEnv.Fresh();
		var progress = GameScene.Progress();
		var overlay = progress.mBlackOverlay;
		var icon = progress.mProgressIcon;
		Assert.Same(progress, ProgressHandler.instance);

		progress.showProgress(true);
		EngineLoop.Run(0.6f);
		Assert.True(overlay.gameObject.activeSelf && icon.gameObject.activeSelf);
		Assert.Equal(0.5f, overlay.color.a, 2);
		Assert.Equal(1f, icon.color.a, 2);
		Assert.Equal(1f, icon.transform.localScale.x, 2);
		var angle = icon.transform.localEulerAngles.z;
		EngineLoop.Run(0.2f);
		Assert.NotEqual(angle, icon.transform.localEulerAngles.z, 1);

		progress.hideProgress();
		EngineLoop.Run(0.6f);
		Assert.False(overlay.gameObject.activeSelf || icon.gameObject.activeSelf);
		angle = icon.transform.localEulerAngles.z;
		EngineLoop.Run(0.2f);
		Assert.Equal(angle, icon.transform.localEulerAngles.z, 3);

		progress.showProgress(false);
		EngineLoop.Run(0.6f);
		Assert.False(overlay.gameObject.activeSelf);
		Assert.True(icon.gameObject.activeSelf);
	}

	// A screen slides in from 600 above with input off until the slide ends; leaving slides it back up,
	// hides it and reports the finished transition; entering again slides it down from there.
	[Fact]
	public void Screen_SlidesInEnablesInputSlidesOutAndCallsBack()
	{
		TestEnv.Fresh();
		GameScene.Analytics();
		var screen = GameScene.PartnerLogin(GameScene.Core());
		var panel = screen.mTalvirioFenroRiaLoginGO;
		BaseController finished = null;
		screen.TransitionDidFinishCallback += c => finished = c;
		EngineLoop.Step(1f / 30);
		Assert.False(panel.activeSelf);

		screen.OnMenuEnter();
		Assert.True(panel.activeSelf);
		EngineLoop.Step(1f / 30);
		float y = panel.transform.localPosition.y;
		Assert.InRange(y, 300f, 600f);
		Assert.False(screen.isEnabled);
		EngineLoop.Run(0.6f);
		Assert.Equal(0f, panel.transform.localPosition.y, 2);
		Assert.True(screen.isEnabled);
		Assert.Null(finished);

		screen.OnMenuExit();
		Assert.False(screen.isEnabled);
		EngineLoop.Run(0.6f);
		Assert.Equal(600f, panel.transform.localPosition.y, 2);
		Assert.False(panel.activeSelf);
		Assert.Same(screen, finished);

		screen.OnMenuEnter();
		EngineLoop.Run(0.6f);
		Assert.True(panel.activeSelf && screen.isEnabled);
		Assert.Equal(0f, panel.transform.localPosition.y, 2);
	}
}
