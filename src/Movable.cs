using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Moves a rigidbody under damping and behavior forces and tracks floor and wall contacts from a
/// list of collision states.
/// </summary>
public class Movable : MonoBehaviour {
	public enum Type {
		Foot = 1,
		Bike = 2,
	}
	
	/// <summary>
	/// The type.
	/// </summary>
	public Type mType = Type.Foot;
	
	/// <summary>
	/// The damper.
	/// </summary>;
	public Vector2 mDamper = new Vector2(10.0f, 1.0f);
	
	/// <summary>
	/// The rigid body.
	/// </summary>
	private Rigidbody2D mRigidBody;
	public Rigidbody2D _RigidBody { get { return mRigidBody; } }

	/// <summary>
	/// The root transform
	/// </summary>
	/// <value>The transform.</value>
	public Transform _Transform { get; private set; }

	/// <summary>
	/// The maximum slope angle cosine.
	/// </summary>
	public float mMaxSlopeAngle = 45.0f;

	/// <summary>
	/// The collision state list is a stack of state variables
	/// </summary>
	/// <value>The collision state list.</value>
	private List<CollisionState> mCollisionStateList = new List<CollisionState>();

	/// <summary>
	/// The head position of movable.
	/// </summary>
	/// <value>The head position.</value>
	public Vector2 HeadPos {
		get {
			return _Transform.position + (Vector3) mHeadOffset;
		}
	}

	/// <summary>
	/// The offset between the transform and the head of this movable.
	/// Useful when collide with trigger colliders.
	/// </summary>
	public Vector2 mHeadOffset;

	/// <summary>
	/// The force to apply.
	/// </summary>
	[NonSerialized]
	public Vector2 mForce;

	/// <summary>
	/// The state behaviors.
	/// </summary>
	private BehaviorBase[] mBehaviors;
	
	/// <summary>
	/// The floor collider.
	/// </summary>
	private Collider2D mFloorCollider;

	public event System.Action<Destructible.DestroyType> EvtOnCrashed;

	public Vector2 Velocity { get; private set; }
	
	public bool IsRoughlyGrounded { get; private set; }

	public bool IsGrounded { get; private set; }
	
	public float FloorFriction  { get; private set; }

	public float FloorSlope { get; private set; }

	public Vector2 FloorNormal { get; private set; }

	public Vector2 FloorSlidingFactor { get; private set; }
	
	public float FloorFrictionMag { get; private set; }

	public bool IsWalled { get; private set; }

	public float WallFriction { get; private set; }

	public float WallSlope { get; private set; }

	public Vector2 WallNormal { get; private set; }

	public Collider2D	WallCollider { get; private set; }

	public System.Collections.Generic.List<CollisionState> CollisionStateList {
		get {
			return mCollisionStateList;
		}
	}

	public event System.Action EvtOnLanded;
	public event System.Action EvtOnFalling;

	
	public event System.Action EvtOnActionInterrupt;
	public void invokeActionInterrupt() {
		if(EvtOnActionInterrupt != null) {
			EvtOnActionInterrupt();
		}
	}

	protected virtual void Awake() {
		mBehaviors = GetComponents<BehaviorBase>();
		mRigidBody = rigidbody2D;
		_Transform = transform;
		// Handle slopes ...
		mMaxSlopeAngle = Mathf.Cos(mMaxSlopeAngle * Mathf.Deg2Rad);

		if(mFloorCollider == null) {
			mFloorCollider = collider2D;
		}
	}
	
	private void OnEnable() {
		// Message to reset whenever player respawns
		PlatformManager.instance.EvtOnResetPosition += onResetPosition;
		PlatformManager.instance.EvtOnPlaformDestroyed += onPlatformDestroyed;
	}
	
	
	private void OnDisable() {
		PlatformManager.instance.EvtOnResetPosition -= onResetPosition;
		PlatformManager.instance.EvtOnPlaformDestroyed -= onPlatformDestroyed;
		
		// Reset Collision States
		mCollisionStateList.Clear();
		// Contact state is dropped on disable so a pooled, re-enabled instance starts airborne
		// with no stale floors.
		IsGrounded = IsRoughlyGrounded = IsWalled = false;
		mFallingDuration = 0.0f;
	}

	private float mFallingDuration = 0.0f;
	private void FixedUpdate() {
		// mForce is rebuilt every physics step: damping first, then each enabled behavior adds to
		// it.
		mForce = Vector2.zero;
		Velocity = mRigidBody.velocity;
		if(IsGrounded) {
			// Sliding makes up for gravity not cancelled by the floor normal, so a mover slides on
			// slopes.
			Velocity += FloorSlidingFactor * Time.deltaTime;
		} else {
			// Detect falling
			mFallingDuration += Time.deltaTime;
			// A short grace period of 0.1 s with small vertical speed still counts as grounded, so
			// tiny bumps don't raise EvtOnFalling.
			bool isRoughlyGrounded = mFallingDuration < 0.1f && Mathf.Abs(Velocity.y) < 1.0f;
			if(!isRoughlyGrounded && IsRoughlyGrounded && EvtOnFalling != null) {
				EvtOnFalling();
			}
			IsRoughlyGrounded = isRoughlyGrounded;
		}
		
		// Damper
		Vector2 decelration= Vector2.Scale(mDamper, Velocity);
		mForce -= decelration; 
		
		// Execute State Action
		foreach(BehaviorBase behavior in mBehaviors) {
			if(behavior.enabled) {
				behavior.updateBehavior(this);
			}
		}
		
		// Other forces
		mRigidBody.AddForce(mForce);
	}

	/// <summary>
	/// Checks if the current velocity can slide against the current floor
	/// </summary>
	private void checkGrounded() {
		// Find steepest floor object
		CollisionState floor = null;
		foreach(CollisionState state in mCollisionStateList) {
			if(state.ownCollider == mFloorCollider && state.slope > mMaxSlopeAngle) {
				if(floor == null || floor.slope < state.slope) {
					floor = state;
				}
			}
		}
		
		// if not floor detected, it is a fall
		if(floor == null) {
			IsGrounded = false;
			// Losing the floor restarts the falling timer, so the grace period counts from that
			// moment.
			mFallingDuration = 0.0f;
			return;
		}
		
		// EvtOnLanded fires only on a change from not roughly grounded to grounded.
		if(!IsRoughlyGrounded && EvtOnLanded != null) {
			EvtOnLanded();
		}
		IsRoughlyGrounded = IsGrounded = true;
		FloorSlope = floor.slope;
		FloorNormal = floor.normal;
		FloorFriction = floor.friction;
		// Gravity is split into its part along the floor normal and the rest; friction is scaled
		// by the normal part.
		float magnitude = Physics2D.gravity.y * FloorSlope;
		Vector2 normalAmount = FloorNormal * magnitude;
		FloorFrictionMag = FloorFriction * -magnitude;
		FloorSlidingFactor = Physics2D.gravity - normalAmount;
	}

	private void checkWalled() {
		// Find steepest wall object
		CollisionState wall = null;
		foreach(CollisionState state in mCollisionStateList) {
			// Downward-facing contacts are skipped; the list is in no order.
			if(state.slope < 0) {
				continue;
			}
			// Any contact from upright up to the floor threshold counts as a wall.
			if(state.slope <= mMaxSlopeAngle) {
				if(wall == null || wall.slope < state.slope) {
					wall = state;
				}
			}
		}
		
		if(wall == null) {
			IsWalled = false;
			return;
		}
		
		IsWalled = true;
		WallSlope = wall.slope;
		WallNormal = wall.normal;
		WallFriction = wall.friction;
		WallCollider = wall.collider;
	}

	/// <summary>
	/// Raises the collision enter2 d event.
	/// </summary>
	/// <param name="collision">Collision.</param>
	private void OnCollisionEnter2D(Collision2D collision) {
		// Cancel entering collision if other object in inactive
		if(!collision.gameObject.activeInHierarchy) {
			return;
		}
		
		// Normal = average contacts
		Vector2 normal = Vector2.up;
		// Contacts are sorted by normal.y, take the lowest one.
		float contactSlope = 1.0f;
		foreach(ContactPoint2D contact in collision.contacts) {
			float currentSlope = Vector2.Dot(contact.normal, Vector2.up);
			if(contactSlope > currentSlope) {
				normal = contact.normal;
				contactSlope = currentSlope;
			}
		}
		
		// Determine if its destructible
		if(collision.gameObject.layer == PlatformManager.DestructibleLayer) {
			Destructible destructible = collision.gameObject.GetComponent<Destructible>();
			Destructible.DestroyType destroyType = destructible.handleDestructible(this, contactSlope);
			if(destroyType != Destructible.DestroyType.None) {
				if(EvtOnCrashed != null) {
					EvtOnCrashed(destroyType);
				}
				// A contact that destroys the obstacle never becomes a collision state.
				return;
			}
		}
		
		
		// Else, its a collision anyways, Get contacts
		CollisionState state = new CollisionState();
		// otherCollider of a contact is this object's own collider here.
		state.ownCollider = collision.contacts[0].otherCollider;
		state.collider = collision.collider;
		state.normal = normal;
		state.slope = contactSlope;
		// Colliders without a physics material use a friction of 0.4.
		state.friction = state.collider.sharedMaterial != null ? 
										state.collider.sharedMaterial.friction :
										0.4f;
		
		// Check eexisting
		bool isExistingState = false;
		// A collider pair is stored only once, so repeated enters don't stack states.
		foreach(CollisionState tState in mCollisionStateList) {
			if(tState.collider == state.collider && tState.ownCollider == state.ownCollider) {
				isExistingState = true;
				break;
			}
		}
		if(!isExistingState) {
			mCollisionStateList.Add(state);
			checkGrounded();
			checkWalled();
		}
	}

	/// <summary>
	/// Raises the collision stay2 d event.
	/// </summary>
	/// <param name="collision">Collision.</param>
	private void OnCollisionStay2D(Collision2D collision) {
		// Seems contact don't reset to -1f, causing stacking ones.
		Collider2D colliderToCheck = collision.contacts[0].otherCollider;
		foreach(CollisionState state in mCollisionStateList) {
			if(state.collider != collision.collider || state.ownCollider != colliderToCheck) {
				continue;
			}
			
			// The slope is worked out again from this frame's contacts, starting at 1 (straight
			// up).
			state.slope = 1.0f;
			foreach(ContactPoint2D contact in collision.contacts) {
				float currentSlope = Vector2.Dot(contact.normal, Vector2.up);
				if(state.slope > currentSlope) {
					state.normal = contact.normal;
					state.slope = currentSlope;
				}
			}
			
			checkGrounded();
			checkWalled();
			break;
		}
	}

	private void OnCollisionExit2D(Collision2D collision) {
		// Seems contact don't reset to -1f, causing stacking ones.
		Collider2D colliderToCheck = collision.contacts[0].otherCollider;
		int stateLength = mCollisionStateList.Count;
		for(int i = 0; i < stateLength; i++) {
			CollisionState state = mCollisionStateList[i];
			if(state.collider != collision.collider || state.ownCollider != colliderToCheck) {
				continue;
			}
			
			// Swap and remove
			mCollisionStateList[i] = mCollisionStateList[stateLength - 1];
			mCollisionStateList.RemoveAt(stateLength - 1);
			break;
		}
		
		checkGrounded();
		checkWalled();
	}

	// On Platform destroyed
	private void onPlatformDestroyed(GameObject who) {
		bool hasChange = false;
		int stateLength = mCollisionStateList.Count;
		for(int i = 0; i < stateLength; i++) {
			CollisionState state = mCollisionStateList[i];
			if(state.who != who) {
				continue;
			}
			
			// Swap and remove
			mCollisionStateList[i] = mCollisionStateList[stateLength - 1];
			mCollisionStateList.RemoveAt(stateLength - 1);
			// Steps back so the entry just swapped in is checked too, since one object may hold
			// several states.
			hasChange = true; i--; stateLength--;
		}
		if(!hasChange) {
			return;
		}
		
		checkGrounded();
		checkWalled();
	}
	
	private void onResetPosition() {
		mCollisionStateList.Clear();
		checkGrounded();
		checkWalled();
	}

	/// <summary>
	/// The collision state which composites
	/// of the collider of the colliding object, the attached collider from this object
	/// , the slope of collision and its state.
	// </summary>
	public class CollisionState {
		/// <summary>
		/// The other collider.
		/// </summary>
		public Collider2D collider;

		/// <summary>
		/// The own collider.
		/// </summary>
		public Collider2D ownCollider;

		/// <summary>
		/// The slope. -1 = Side, 0 = neutral, 1 = top
		/// </summary>
		public float slope;
/// <summary>
/// The friction.
/// </summary>
		public float friction;
		
		/// <summary>
/// The normal.
/// </summary>
		public Vector2 normal; // Normal to the initial collision

		
			/// <summary>
		/// Who of this instance.
		/// </summary>
		private GameObject _who;

		/// <summary>
		/// Gets the who of this instance.
		/// </summary>
		/// <value>
		/// Who.
		/// </value>
		public GameObject who {
			// Resolved lazily and cached: the nearest PlatformObject parent, else the collider's
			// own object.
			get {
				if(_who == null) {
					PlatformObject po = collider.GetComponentInParent<PlatformObject>();
					if(po != null) {
						_who = collider.GetComponentInParent<PlatformObject>().gameObject;
					} else {
						_who = collider.gameObject;
					}
				}
				return _who;
			}
		}
	}
	} // End of class Movable
