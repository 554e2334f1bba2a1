// The run's level: ground, coins, pickups, destructibles, traps, bandits and the gang, and the level
// sequences LevelManager streams (plain stretches; the later ones come in with the difficulty).
using System;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	class LevelParts
	{
		public GameObject[] Powerups = PowerupPrefabs();
		public GameObject EnemyBullet = Prefab(EnemyBulletPrefab);
		public GameObject BanditDead = Prefab(() => Corpse("BanditDead"));
		public GameObject FallenPillar = Prefab(FallenPillarPrefab);
		public GameObject Dust = Prefab(() => { var d = Go("Dust"); Art(d.transform, "dust", 1, 1); d.AddComponent<PlatformObject>(); return d; });
	}

	static LevelManager.LevelData[] BuildLevels(LevelParts p)
	{
		var start = Prefab(() => Sequence("Start", 0, 30, s =>
		{
			Put(s, Ground(50), -20);
			Put(s, Go("HeroSpawner").AddComponent<HeroSpawner>().gameObject, 0);
			Put(s, Trigger("StartGameTrigger", 0.5f, 4).AddComponent<StartGameTrigger>().gameObject, 4);
			Put(s, Leader(), -12);
			Put(s, Follower(), -13.5f);
			Put(s, Follower(), -14.5f);
			Coins(s, 8, 12);
			Put(s, Dialogue("DialogueBoss"), 14);
		}));
		var sequences = new[]
		{
			Prefab(() => Sequence("CoinsAndCrates", 0, 24, s =>
			{
				Put(s, Ground(24), 0);
				Coins(s, 3, 9);
				Put(s, Crate(), 12);
				Put(s, JumpPad(), 16);
				Put(s, Crate(), 18);
				Put(s, PowerupSpawner(), 21, 0.4f);
			})),
			Prefab(() => Sequence("Bandits", 0, 28, s =>
			{
				Put(s, Ground(28), 0);
				Put(s, Dialogue("DialogueBandits"), 1);
				Coins(s, 4, 7);
				Put(s, Crate(), 9);
				Put(s, Bandit(p, false), 14);
				Put(s, Bandit(p, true), 24);
			})),
			Prefab(() => Sequence("RideAndMud", 0, 26, s =>
			{
				Put(s, Ground(26), 0);
				Put(s, Go("RidePickupSpawner").AddComponent<RandomRidePickup>().gameObject, 4);
				Put(s, Mud(), 10);
				Coins(s, 10, 13);
				Put(s, PowerupSpawner(), 19, 0.4f);
				Put(s, Crate(), 23);
			})),
			Prefab(() => Sequence("Mines", 1, 24, s =>
			{
				Put(s, Ground(24), 0);
				Coins(s, 3, 8);
				Put(s, Mine(), 12);
				Put(s, Crate(), 18);
			})),
			Prefab(() => Sequence("Pillars", 1, 28, s =>
			{
				Put(s, Ground(28), 0);
				Put(s, PillarTrap(p), 8);
				Coins(s, 16, 19);
				Put(s, Bandit(p, false), 23);
			})),
			Prefab(() => Sequence("FireBarrels", 2, 26, s =>
			{
				Put(s, Ground(26), 0);
				Put(s, Go("RidePickupSpawner").AddComponent<RandomRidePickup>().gameObject, 3);
				Put(s, FireBarrel(), 12);
				Put(s, Bandit(p, true), 20);
			})),
		};
		var seqs = Array.ConvertAll(sequences, s => s.GetComponent<LevelSequence>());
		float[][] steps = { new float[] { 150, 300 }, new float[] { 120, 240 }, new float[] { 100, 200 } };
		var levels = new LevelManager.LevelData[Levels.Length];
		for (int i = 0; i < levels.Length; i++)
			levels[i] = new LevelManager.LevelData { mLevelName = Levels[i], mStartSequence = start, mSequences = seqs, mDifficultyIncrementThreshold = steps[i], mMusic = new AudioClip { name = Levels[i] + " music", length = 60 } };
		return levels;
	}

	static GameObject Sequence(string name, int minLevel, float length, Action<Transform> pieces)
	{
		var go = Go(name);
		var s = go.AddComponent<LevelSequence>();
		s.mMinLevel = minLevel;
		s.mEndPoint = new Vector2(length, 0);
		pieces(go.transform);
		return go;
	}

	static void Put(Transform sequence, GameObject piece, float x, float y = 0)
	{
		piece.transform.parent = sequence;
		piece.transform.localPosition = new Vector3(x, y, 0);
	}

	static void Coins(Transform s, int from, int to)
	{
		for (int x = from; x <= to; x++) Put(s, Coin(), x, 0.8f);
	}

	static GameObject Trigger(string name, float w, float h)
	{
		return Body<BoxCollider2D>(name, TriggerL, w, h, false, true).gameObject;
	}

	// ------------------------------------------------------------------ pieces
	static GameObject Ground(float length)
	{
		var go = Go("Ground");
		go.layer = Terrain;
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(length, 1);
		box.offset = new Vector2(length / 2, -0.5f);
		Art(go.transform, "ground", length, 1, length / 2, -0.5f);
		go.AddComponent<PlatformObject>();
		return go;
	}

	// The coin pays and pools its parent.
	static GameObject Coin()
	{
		var go = Go("Coin");
		Art(go.transform, "coin", 0.5f, 0.5f);
		go.AddComponent<PlatformObject>();
		var pickup = Go("Pickup", go.transform);
		pickup.AddComponent<CircleCollider2D>().radius = 0.25f;
		pickup.GetComponent<CircleCollider2D>().isTrigger = true;
		pickup.AddComponent<Coin>();
		SetLayer(go, CoinL);
		return go;
	}

	static GameObject PowerupSpawner()
	{
		return Go("PowerupSpawner").AddComponent<RandomPowerupPickup>().gameObject;
	}

	static GameObject JumpPad()
	{
		var go = Trigger("JumpPad", 0.8f, 0.4f);
		Art(go.transform, "jump pad", 0.8f, 0.2f, 0, 0.1f);
		go.AddComponent<GenericMsgTrigger>().mMessageName = "jump";
		return go;
	}

	static GameObject Dialogue(string key)
	{
		var d = Trigger("DialogueTrigger", 0.5f, 4).AddComponent<DialogueTrigger>();
		d.mTriggerGOTag = "Player";
		d.mDialogueKey = key;
		return d.gameObject;
	}

	static Destructible Breakable(string name, float w, float h, bool trigger)
	{
		var go = Body<BoxCollider2D>(name, Destructibles, w, h, false, trigger).gameObject;
		Art(go.transform, name.ToLower(), w, h, 0, h / 2);
		var d = go.AddComponent<Destructible>();
		d.mAttackDestructMask = Movable.Type.Foot | Movable.Type.Bike;
		return d;
	}

	static GameObject Crate()
	{
		var d = Breakable("Crate", 0.9f, 0.9f, false);
		d.mSideDestructMask = d.mTopDestructMask = Movable.Type.Foot | Movable.Type.Bike;
		return d.gameObject;
	}

	static T Trap<T>(GameObject go, TrapType type) where T : BaseTrap
	{
		var t = go.AddComponent<T>();
		Set(t, "mTrapType", type);
		t.mDestroyedOnTrigger = true;
		return t;
	}

	static GameObject Mine()
	{
		var d = Breakable("Mine", 0.8f, 0.4f, true);
		Trap<TrapDeadly>(d.gameObject, TrapType.Mine);
		return d.gameObject;
	}

	static GameObject FireBarrel()
	{
		var d = Breakable("FireBarrel", 0.8f, 1, true);
		Trap<TrapDeadlyOnFire>(d.gameObject, TrapType.FireBarrel);
		return d.gameObject;
	}

	static GameObject FallenPillarPrefab()
	{
		var d = Breakable("FallenPillar", 2.5f, 0.8f, true);
		Trap<TrapDeadly>(d.gameObject, TrapType.Pillar);
		return d.gameObject;
	}

	static GameObject Mud()
	{
		var go = Body<BoxCollider2D>("Mud", 0, 3, 1, false, true).gameObject;
		go.GetComponent<BoxCollider2D>().offset = new Vector2(1.5f, 0.5f);
		Art(go.transform, "mud", 3, 0.2f, 1.5f, 0.1f);
		go.AddComponent<TrapSlow>();
		go.AddComponent<PlatformObject>();
		return go;
	}

	// A trigger the hero springs: the standing pillar falls (its activate prefab) and the group goes.
	static GameObject PillarTrap(LevelParts p)
	{
		var go = Go("PillarTrap");
		Art(go.transform, null, 5, 3, 2.5f, 1.5f);
		go.AddComponent<PlatformObject>();
		var pillar = Body<BoxCollider2D>("Pillar", 0, 0.6f, 3, false, true).gameObject;
		pillar.transform.parent = go.transform;
		pillar.transform.localPosition = new Vector3(4, 0, 0);
		Art(pillar.transform, "pillar", 0.6f, 3, 0, 1.5f);
		var obstacle = Trap<TrapObstacle>(pillar, TrapType.Pillar);
		obstacle.mColliderSize = new[] { new Vector2(0.6f, 3) };
		obstacle.mActivatePrefab = p.FallenPillar;
		var trigger = Trigger("Trigger", 0.5f, 3);
		trigger.layer = 0;
		trigger.transform.parent = go.transform;
		var t = trigger.AddComponent<TrapTrigger>();
		t.mSprite = Art(trigger.transform, "pillar trigger", 0.5f, 0.1f);
		t.mTriggerTrap = obstacle;
		t.mActivatePrefab = p.Dust;
		return go;
	}

	// ------------------------------------------------------------------ enemies
	static GameObject Corpse(string name)
	{
		var go = Body<BoxCollider2D>(name, MoverL, 1.2f, 0.4f).gameObject;
		Art(go.transform, name.ToLower(), 1.2f, 0.4f, 0, 0.2f);
		go.AddComponent<PlatformObject>();
		return go;
	}

	static GameObject EnemyBulletPrefab()
	{
		var c = Body<CircleCollider2D>("EnemyBullet", MoverL, 0.4f, 0.4f, true, true);
		c.offset = Vector2.zero;
		var go = c.gameObject;
		go.GetComponent<Rigidbody2D>().gravityScale = 0;
		Art(go.transform, "enemy bullet", 0.4f, 0.2f);
		var proj = go.AddComponent<Projectile>();
		proj.mAttackMask = Mask(PlayerL);
		proj.mMaxTargetHit = 1;
		proj.mDeflectable = true;
		proj.mHitBoxStart = new Vector2(-0.25f, -0.25f); proj.mHitBoxEnd = new Vector2(0.25f, 0.25f);
		go.AddComponent<ProjectileDeflect>();
		go.AddComponent<PlatformObject>();
		return go;
	}

	// A bandit ahead (BanditRight): waits until it sees the hero, then comes at it; a gunner shoots.
	static GameObject Bandit(LevelParts p, bool gunner)
	{
		string name = gunner ? "Gunner" : "Bandit";
		var go = Body<BoxCollider2D>(name, MoverL, 0.7f, 1.3f).gameObject;
		var sprite = Art(go.transform, null, 0.9f, 1.4f, 0, 0.7f);
		MakeMovable(go, Movable.Type.Foot, new Vector2(1, 0));
		Animations(go, sprite, name.ToLower());
		var move = go.AddComponent<BehaviorMove>();
		move.mMaxSpeed = 2; move.mAcceleration = 10; move.mJerk = 20;
		var attack = Attacker(go, Mask(PlayerL), Melee(-1.5f, 0.3f, 1f));
		if (gunner)
		{
			attack.mIsMelee = false;
			attack.mRangeAttackDataList.Add(new BehaviorAttack.RangeAttackData { mResetDuration = 1.5f, mLaunchTime = 0.3f, mLaunchPosition = new Vector2(-0.6f, 1) });
			attack.mProjectilePrefab = p.EnemyBullet;
			attack.mProjectileSpeed = 8;
		}
		var mortal = go.AddComponent<BehaviorMortal>();
		mortal.mAttackFilterMask = Movable.Type.Foot | Movable.Type.Bike;
		mortal.mDeadPrefab = p.BanditDead;
		mortal.mSprite = sprite;
		var b = go.AddComponent<BanditRight>();
		b.mSensorRadius = 9;
		b.mAttackRange = gunner ? 7 : 1.5f;
		b.mAlertDuration = 0.2f;
		b.mDetectMask = Mask(0, Destructibles);
		b.mDefaultFacing = BanditRight.DefaultFacing.Left;
		return go;
	}

	// The gang behind the hero (BanditLeft): its leader (the boss) runs the hero down; only its hit kills.
	static GameObject Leader()
	{
		var go = Body<BoxCollider2D>("GangLeader", MoverL, 0.8f, 1.5f).gameObject;
		go.tag = "GangLeader";
		var sprite = Art(go.transform, null, 1, 1.6f, 0, 0.8f);
		MakeMovable(go, Movable.Type.Foot, new Vector2(1, 0));
		Animations(go, sprite, "gang leader");
		var boss = go.AddComponent<BehaviorBoss>();
		boss.mMaxSpeed = 6; boss.mAcceleration = 10; boss.mJerk = 20; boss.mHeroGap = 1;
		Attacker(go, Mask(PlayerL), Melee(-0.5f, 1.5f, 0.5f));
		go.AddComponent<BehaviorMortal>().mSprite = sprite;
		var gang = go.AddComponent<BanditLeft>();
		gang.mSpriteName = "gang leader marker";
		gang.mImportance = 1;
		return go;
	}

	static GameObject Follower()
	{
		var go = Body<BoxCollider2D>("Gang", MoverL, 0.7f, 1.3f).gameObject;
		var sprite = Art(go.transform, "gang", 0.9f, 1.4f, 0, 0.7f);
		MakeMovable(go, Movable.Type.Foot, new Vector2(1, 0));
		var follow = go.AddComponent<BehaviorFollow>();
		follow.mMaxSpeed = 7; follow.mAcceleration = 10;
		go.AddComponent<BehaviorMortal>().mSprite = sprite;
		go.AddComponent<BanditLeft>().mSpriteName = "gang marker";
		return go;
	}
}
