/*
 * Drives one allied striker bot that walks between covers, chooses a defender to fight and shoots
 * at it, in step with a PlayMaker state machine. The FSM calls the public AI_ methods as its
 * actions, and they answer with events such as "ReachedCover", "FallBack" and "FinishedReloading".
 * Animator parameters and FSM variables act as the shared state, exposed here as properties. The
 * NavMeshAgent only plans the path; AI_GoingToCover and LateUpdate move the transform themselves,
 * and LateUpdate eases it toward the targets set by SetFixPos/SetFixRot. Initialize must run once
 * before Reset, because Reset and every movement method use the agent it caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class BotStriker : BotBody {

	[Header("Combat--------------------------------------------------")]
	public float EnemyBackShootIntrvl;
	public float EnemyFrntShootIntrvl;
	/// <summary>
	/// Set by FixStanceAndOrientation: Front when the engaged defender is on the forward side of
	/// the cover's OrientationTrans, Back otherwise.
	/// </summary>
	internal EnemyOrient EngagedCharOrient;

	[Header("Animations----------------------------------------------")]
	public Transform MainSpine;
	public Vector3 DefaultSpineOffset;
	public Vector3 WalkingSpineOffset;
	public Vector3 CoverStandSpineOffset;
	public Vector3 CoverStandLSpineOffset;
	public Vector3 CoverStandRSpineOffset;
	public Vector3 CoverSitSpineOffset;
	public Vector3 ShootSpineOffset;
	/// <summary>
	/// Rotation saved just before turning to shoot, so AI_FixRotationForHiding can turn back to it.
	/// </summary>
	Quaternion EndOfUnhideQuat;
	/// <summary>
	/// Multiplier for the VSpeed/HSpeed blend values. It is eased toward a distance-based target
	/// while walking and toward zero during position or rotation correction, and it also adds pitch
	/// to the walking spine pose.
	/// </summary>
	float WalkAnimSpeed;
	internal StrikerCover MyCover;
	/// <summary>
	/// A cover reserved through OccupyLater. It is already marked occupied, and
	/// AI_SelectEnemyAndCover switches to it on its next call.
	/// </summary>
	StrikerCover MyLaterCover;
	/// <summary>
	/// Agent velocity direction after exponential smoothing, so that facing and blend values don't
	/// jitter when the path turns.
	/// </summary>
	Vector3 SmoothedNormMoveVector = Vector3.zero;

	[Header("Animations-------------------------------------------------")]
	int LatestUpperBodyStateHash;

	public enum EnemyOrient { Front, Back }

	/// <summary>
	/// Hashes of animator parameter names and state short names, worked out once per instance so
	/// each frame compares ints.
	/// </summary>
	int DistHash = Animator.StringToHash("RemainDist");
	int HSpeedHash = Animator.StringToHash("HSpeed");
	int VSpeedHash = Animator.StringToHash("VSpeed");
	int StanceHash = Animator.StringToHash("Stance");
	int InsideCoverHash = Animator.StringToHash("InsideCover");
	int NearCoverHash = Animator.StringToHash("NearCover");
	int WalkingHash = Animator.StringToHash("Walking");
	int CoverStandHash = Animator.StringToHash("Cover Stand");
	int CoverStandLHash = Animator.StringToHash("Cover Stand Left");
	int CoverStandRHash = Animator.StringToHash("Cover Stand Right");
	int CoverCrouchHash = Animator.StringToHash("Cover Crouch");
	int CoverCrouchHiddenHash = Animator.StringToHash("Cover Crouch Hidden");
	NavMeshAgent AgentComponent;

	/// <summary>
	/// Kept in the animator, so the animator controller sees the same flag that AI_Shooting reads
	/// to pick the finish event.
	/// </summary>
	public bool Unhide {
		get
		{ return AnimatorComponent.GetBool(UnhideHash); }
		set
		{ AnimatorComponent.SetBool(UnhideHash, value); }
	}

	public bool Shooting
	{
		get
		{ return AnimatorComponent.GetBool(ShootingHash); }
		set
		{ AnimatorComponent.SetBool(ShootingHash, value); }
	}

	public bool Reload
	{
		get
		{ return AnimatorComponent.GetBool(ReloadHash); }
		set
		{ AnimatorComponent.SetBool(ReloadHash, value); }
	}

	/// <summary>
	/// Stored as an animator int, so the enum values must match the Stance int the controller
	/// expects.
	/// </summary>
	StrikerCover.OccupationStance Stance
	{
		get
		{ return (StrikerCover.OccupationStance)AnimatorComponent.GetInteger(StanceHash); }
		set
		{ AnimatorComponent.SetInteger(StanceHash, (int)value); }
	}
	bool InsideCover
	{
		get
		{ return AnimatorComponent.GetBool(InsideCoverHash); }
		set
		{ AnimatorComponent.SetBool(InsideCoverHash, value); }
	}
	bool NearCover
	{
		get
		{ return AnimatorComponent.GetBool(NearCoverHash); }
		set
		{ AnimatorComponent.SetBool(NearCoverHash, value); }
	}

	[Header("AI-------------------------------------------------")]
	public float MinDist2FixedPoint = 0.3f;

	/// <summary>
	/// Stored in the PlayMaker FSM variable so the FSM's own timers use it; every access looks the
	/// variable up by name.
	/// </summary>
	float ShootInterval
	{
		get
		{ return PlayMaker.FsmVariables.GetFsmFloat("ShootInterval").Value; }
		set
		{ PlayMaker.FsmVariables.GetFsmFloat("ShootInterval").Value = value; }
	}
	float HideDuration
	{
		get
		{ return PlayMaker.FsmVariables.GetFsmFloat("HideDuration").Value; }
		set
		{ PlayMaker.FsmVariables.GetFsmFloat("HideDuration").Value = value; }
	}
	float UnhideDuration
	{
		get
		{ return PlayMaker.FsmVariables.GetFsmFloat("UnhideDuration").Value; }
		set
		{ PlayMaker.FsmVariables.GetFsmFloat("UnhideDuration").Value = value; }
	}

	BotDefenderTerrorist[] DefenderBots = new BotDefenderTerrorist[20];
	int BotNo;
	internal int BotID = 1;
	internal int BotLevel = 1;

	/// <summary>
	/// Caches the agent and walk helper. Turning off updatePosition/updateRotation leaves the
	/// transform to this script, which feeds it back through nextPosition.
	/// </summary>
	public void Initialize(int botNo)
	{
		BotNo = botNo;

		AgentComponent = GetComponent<NavMeshAgent>();

		HelperWalkForward = transform.FindChild("HelperWalkForward");

		AgentComponent.updatePosition = false;
		AgentComponent.updateRotation = false;
	}


	/// <summary>
	/// A botID of 0 disables the bot. Otherwise the ID picks the rank entry, the session stats and
	/// the animator layer, and the bot spawns beside the player.
	/// </summary>
	public void Reset(int botID)
	{
		BotID = botID;
		if (BotID > 0)
			BotLevel = Manager.Client.Strikers[BotID - 1].RankLvl;
		else
			BotLevel = 0;
		EngagedChar = null;

		if (botID == 0)
		{
			gameObject.SetActive(false);
			return;
		}
		else
		{ 
			gameObject.SetActive(true);
		}

		// ID 3 is the only one passed as true to the base Reset.
		bool IsArbi = BotID == 3;
		Reset(Manager.Session.Func_StrkCurrentHealth(BotID),
			  BotID - 1,
			  Manager.Session.Func_StrkCurrentAttack(BotID),
			  Manager.Session.Func_StrkCurrentAccuracy(BotID),
			  BotID - 1,
			  IsArbi);

		// All layers except the base are zeroed, then only layer BotID+1 is enabled; e.g. BotID 2
		// turns on layer 3.
		for (int i = 1; i < AnimatorComponent.layerCount; i++)
		{
			AnimatorComponent.SetLayerWeight(i, 0);
		}

		AnimatorComponent.SetLayerWeight(0, 1);
		AnimatorComponent.SetLayerWeight(BotID + 1, 1);

		// Random offset of up to 1 unit on x and z, so several strikers don't spawn on the same
		// point.
		transform.position = PlayerAssets.Me.playerObj.transform.position
							+ new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f));

		// Copies one bot from each of the first 20 towers; the priority scans in
		// AI_SelectEnemyAndCover read every entry.
		for (int i = 0; i < DefenderBots.Length; i++)
		{
			DefenderBots[i] = Manager.DefendTowers[i].TerroristBot;
		}

		// The targets equal the current pose, so LateUpdate has nothing to correct until a new
		// target is set.
		SetFixPos(transform.position, 0.1f);
		SetFixRot(transform.rotation, 0.1f);

		FixedPosCoolDownTimer = 0;
		FixedRotCoolDownTimer = 0;

		// Striker Erratic Movement Bug Fix
		AgentComponent.enabled = false;
		// Switching the agent off and on after the transform has been moved makes it start again
		// from the new position.
		AgentComponent.enabled = true;
	}

	#region Animations

	void LateUpdate()
	{
		if (IsDead)
		{
			return;
		}

		float deltaTime = Time.deltaTime;
		EngagingTimer += deltaTime;

		#region Fix position and orientation

		// Correction runs only while the timer is below its duration. The timer grows only on
		// frames that are out of tolerance, and setting it to twice the duration turns correction
		// off until SetFixPos resets it.
		if (FixedPosCoolDownTimer < FixedPosCoolDownDuration)
		{
			if ((transform.position - FixedPos).sqrMagnitude > FixedPosApprox * FixedPosApprox)
			{
				// Each frame moves a curve-scaled share of the remaining gap; e.g. 1 unit away,
				// curve 2, dt 0.02 gives 0.04 units.
				transform.position = transform.position + FixedPosURF.Evaluate(FixedPosCoolDownTimer / FixedPosCoolDownDuration) * deltaTime * (FixedPos - transform.position);
				FixedPosCoolDownTimer += deltaTime;
				// Walk speed falls toward zero while the bot is pushed into place, so the legs
				// don't animate a slide as a walk.
				WalkAnimSpeed += 30 * deltaTime * (0 - WalkAnimSpeed);
			}
		}

		if (FixedRotCoolDownTimer < FixedRotCoolDownDuration)
		{
			if (Mathf.Abs(Quaternion.Angle(transform.rotation, FixedQuat)) > FixedRotApprox)
			{
				// Rotation correction also samples FixedPosURF, with the rotation timer's
				// progress.
				transform.rotation = Quaternion.Lerp(transform.rotation, FixedQuat, deltaTime * FixedPosURF.Evaluate(FixedRotCoolDownTimer / FixedRotCoolDownDuration));
				FixedRotCoolDownTimer += deltaTime;
				WalkAnimSpeed += 30 * deltaTime * (0 - WalkAnimSpeed);
			}
		}

		#endregion

		#region Spine Rotation for shooting

		Quaternion TargetSpineRotation = MainSpine.rotation;

		int LayerIndex = 1;
		// Reads layer 1, the upper-body layer whose states are listed in the comment.
		int CurrentStateHash = AnimatorComponent.GetCurrentAnimatorStateInfo(LayerIndex).shortNameHash;														// walking, shooting, cover stand, hidden
		float LerpSpeed = 7.0f;

		if (CurrentStateHash == WalkingHash ||
			CurrentStateHash == CoverStandHash ||
			CurrentStateHash == CoverStandLHash ||
			CurrentStateHash == CoverStandRHash ||
			CurrentStateHash == CoverCrouchHash ||
			CurrentStateHash == CoverCrouchHiddenHash ||
			CurrentStateHash == ShootingHash)
			LatestUpperBodyStateHash = CurrentStateHash;

		if (LatestUpperBodyStateHash == WalkingHash)
		{
			// Each unit of WalkAnimSpeed adds 5 degrees of pitch; e.g. speed 2 gives 10 degrees on
			// top of WalkingSpineOffset.
			TargetSpineRotation = TargetSpineRotation * Quaternion.Euler(WalkingSpineOffset + new Vector3(WalkAnimSpeed * 5.0f, 0, 0));
		}

		else if (LatestUpperBodyStateHash == CoverStandHash)
		{
			// Shooting
			if (EngagedChar != null)
			{
				// The aim is taken from the root position rather than the spine, and it replaces
				// the animated spine rotation completely.
				Quaternion ChestOrientation = Quaternion.LookRotation(EngagedChar.transform.position - transform.position);
				TargetSpineRotation = ChestOrientation;
				TargetSpineRotation = TargetSpineRotation * Quaternion.Euler(ShootSpineOffset);
			}
			// Stoic
			else
			{
				TargetSpineRotation = TargetSpineRotation * Quaternion.Euler(CoverStandSpineOffset);
			}
		}

		else if (LatestUpperBodyStateHash == CoverStandLHash)
		{
			TargetSpineRotation = TargetSpineRotation * Quaternion.Euler(CoverStandLSpineOffset);
		}

		else if (LatestUpperBodyStateHash == CoverStandRHash)
		{
			TargetSpineRotation = TargetSpineRotation * Quaternion.Euler(CoverStandRSpineOffset);
		}

		else if (LatestUpperBodyStateHash == CoverCrouchHash)
		{
			// Shooting
			if (EngagedChar != null)
			{
				Quaternion ChestOrientation = Quaternion.LookRotation(EngagedChar.transform.position - transform.position);
				TargetSpineRotation = ChestOrientation;
				TargetSpineRotation = TargetSpineRotation * Quaternion.Euler(ShootSpineOffset);
			}
			// Stoic
			else
			{
				TargetSpineRotation = TargetSpineRotation * Quaternion.Euler(CoverSitSpineOffset);
			}
		}

		else if (LatestUpperBodyStateHash == CoverCrouchHiddenHash)
		{
			TargetSpineRotation = TargetSpineRotation * Quaternion.Euler(CoverSitSpineOffset);
		}

		else if (LatestUpperBodyStateHash == ShootingHash)
		{
			if (EngagedChar != null)
			{
				// Look at Engaged Char
				Quaternion ChestOrientation = Quaternion.LookRotation(EngagedChar.transform.position - transform.position);
				TargetSpineRotation = ChestOrientation;
			}
			TargetSpineRotation = TargetSpineRotation * Quaternion.Euler(ShootSpineOffset);
		}

		// Runs in LateUpdate so the rotation is written after the Animator pose and overrides it;
		// lerping at 7 per second smooths changes between states.
		SpineRotation = Quaternion.Lerp(SpineRotation, TargetSpineRotation, LerpSpeed * Time.deltaTime);
		Spine.rotation = SpineRotation;

		// Any local position offset set elsewhere fades toward zero at 35 per second and is added
		// to the spine every frame.
		SpineLocalPosOffset = Vector3.Lerp(SpineLocalPosOffset, Vector3.zero, 35f * Time.deltaTime);
		Spine.localPosition += SpineLocalPosOffset;

		#endregion
	}

	#endregion

	/// <summary>
	/// Resetting the timer turns LateUpdate position correction back on for one full duration.
	/// </summary>
	public void SetFixPos(Vector3 position, float approx)
	{
		FixedPos = position;
		FixedPosApprox = approx;
		FixedPosCoolDownTimer = 0;
	}

	public void SetFixRot(Quaternion rotation, float approx)
	{
		FixedQuat = rotation;
		FixedRotApprox = approx;
		FixedRotCoolDownTimer = 0;
	}

	/// <summary>
	/// Requires MyCover; without it neither orientation nor stance changes. ShootInterval adds the
	/// rotation correction time so the turn can finish before firing.
	/// </summary>
	public void FixStanceAndOrientation()
	{
		// Orient
		if (EngagedChar != null && MyCover != null)
		{
			if (Vector3.Dot(MyCover.OrientationTrans.transform.forward, EngagedChar.transform.position - MyCover.OrientationTrans.position) > 0)
			{
				EngagedCharOrient = EnemyOrient.Front;
				ShootInterval = EnemyFrntShootIntrvl + FixedRotCoolDownDuration;
			}
			else
			{
				EngagedCharOrient = EnemyOrient.Back;
				ShootInterval = EnemyBackShootIntrvl + FixedRotCoolDownDuration;
			}
		}

		// Stance
		if (MyCover != null)
		{
			// Facing an enemy in front, side-lean and hidden crouch are swapped for the open Stand
			// or Crouch poses; Stand and Crouch covers leave the animator stance as it was.
			if (EngagedChar != null && EngagedCharOrient == EnemyOrient.Front)
			{
				if (MyCover.Stance == StrikerCover.OccupationStance.StandLeft || MyCover.Stance == StrikerCover.OccupationStance.StandRight)
				{
					Stance = StrikerCover.OccupationStance.Stand;
				}
				else if (MyCover.Stance == StrikerCover.OccupationStance.CrouchHidden)
				{
					Stance = StrikerCover.OccupationStance.Crouch;
				}
			}
			else
			{
				Stance = MyCover.Stance;
			}
		}
	}

	/// <summary>
	/// Last facing picked while walking; it is also the rotation target when the agent and
	/// transform drift apart.
	/// </summary>
	Quaternion LatesWalkingOrientation;

	#region AI

	public void AI_Hide()
	{
		Unhide = false;
	}

	/// <summary>
	/// Needs EngagedChar set. It turns only when yaw is more than 40 degrees off, and the 25 degree
	/// tolerance stops the correction close to the target.
	/// </summary>
	public void AI_FixRotationForShooting()
	{
		EndOfUnhideQuat = transform.rotation;
		Quaternion Target = Quaternion.LookRotation(EngagedChar.transform.position - transform.position);
		if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, Target.eulerAngles.y)) > 40)
		{
			SetFixRot(Quaternion.Euler(new Vector3(0, Target.eulerAngles.y, 0)), 25.0f);
		}
	}

	public void AI_FixRotationForHiding()
	{
		SetFixRot(EndOfUnhideQuat, 0);
	}

	/// <summary>
	/// Position is corrected only when the bot is farther than 0.1 units from the cover point, and
	/// rotation only when yaw differs by more than 5 degrees.
	/// </summary>
	public void AI_FixPosAndRot()
	{
		if (MyCover == null)
		{
			return;
		}
		float dist2Cov = (MyCover.transform.position - transform.position).sqrMagnitude;

		// In order to fix position
		if (dist2Cov > 0.01f)
		{
			SetFixPos(MyCover.transform.position, 0);
		}

		// frontal enemy
		if (EngagedChar != null && EngagedCharOrient == EnemyOrient.Front)
		{
			AI_FixRotationForShooting();
		}
		// fix orientation
		else
		{
			float angle = MyCover.transform.eulerAngles.y;
			float delta = Mathf.Abs(Mathf.DeltaAngle(angle, transform.eulerAngles.y));
			if (delta > 5)
				SetFixRot(Quaternion.Euler(new Vector3(0, angle, 0)), 0);
		}
	}

	#region Animations
	/// <summary>
	/// Child transform found in Initialize; its forward and right axes turn the world move
	/// direction into blend values.
	/// </summary>
	Transform HelperWalkForward;

	/// <summary>
	/// Needs MyCover set. Hide and unhide times depend on the cover stance: 0.7 s crouched, 0.98 s
	/// leaning, 0.1 s standing.
	/// </summary>
	public void AI_FirstCover()
	{
		ShootInterval = 0.5f;
		NearCover = true;

		switch (MyCover.Stance)
		{
			case StrikerCover.OccupationStance.Crouch:
			case StrikerCover.OccupationStance.CrouchHidden:
				{
					float dur = 0.7f;
					HideDuration = dur;
					UnhideDuration = dur;
					break;

				}
			case StrikerCover.OccupationStance.StandRight:
			case StrikerCover.OccupationStance.StandLeft:
				{
					float dur = 0.98f;
					HideDuration = dur;
					UnhideDuration = dur;
					break;

				}
			case StrikerCover.OccupationStance.Stand:
				{
					float dur = 0.1f;
					HideDuration = dur;
					UnhideDuration = dur;
					break;
				}
		}
	}

	public void AI_GoingToCover()
	{
		if (IsDead || MyCover == null)
		{
			return;
		}

		// A fixed 0.03 step is used instead of frame time, so the smoothing rates below don't
		// change with how often the FSM calls this.
		float deltaTime = 0.03f;

		float Dist2CoverSQR = (MyCover.transform.position - transform.position).sqrMagnitude;
		// && binds tighter than ||, so standing covers count as near within about 1.41 units
		// (squared 2) and crouch covers within 1 unit.
		if ((MyCover.Stance == StrikerCover.OccupationStance.Stand ||
			MyCover.Stance == StrikerCover.OccupationStance.StandLeft ||
			MyCover.Stance == StrikerCover.OccupationStance.StandRight) && Dist2CoverSQR < 2.0f ||
			(MyCover.Stance == StrikerCover.OccupationStance.Crouch ||
			MyCover.Stance == StrikerCover.OccupationStance.CrouchHidden) && Dist2CoverSQR < 1.0f)
			NearCover = true;
		else
			NearCover = false;

		if (InsideCover)
		{
			PlayMaker.Fsm.Event("ReachedCover");
			return;
		}

		// Arrival is within MinDist2FixedPoint, e.g. 0.3 gives squared 0.09; the agent stops and
		// the FSM is told.
		if (Dist2CoverSQR < MinDist2FixedPoint * MinDist2FixedPoint)
		{
			InsideCover = true;
			AgentComponent.avoidancePriority = 50;
			AgentComponent.Stop();
			PlayMaker.Fsm.Event("ReachedCover");
		}
		else
		{
			// Each call closes 15 percent (5 × 0.03) of the gap between the smoothed and current
			// direction.
			SmoothedNormMoveVector = SmoothedNormMoveVector + 5 * deltaTime * (AgentComponent.velocity.normalized - SmoothedNormMoveVector);
			Debug.DrawLine(transform.position, transform.position + SmoothedNormMoveVector * 5, Color.yellow);

			if (SmoothedNormMoveVector.sqrMagnitude > 0.05f)
			{
				if (EngagedChar != null)
				{
					// Beyond 3 units (squared 9), or when the enemy is in front, the bot faces the
					// enemy while walking; near the cover it takes the cover's yaw.
					if (Dist2CoverSQR > 9.0f || EngagedCharOrient == EnemyOrient.Front)
					{
						LatesWalkingOrientation = Quaternion.LookRotation(EngagedChar.transform.position - transform.position);
					}
					else
					{
						LatesWalkingOrientation = Quaternion.Euler(new Vector3(0, MyCover.transform.eulerAngles.y, 0));
					}
				}
				else
				{
					if (Dist2CoverSQR > 9.0f)
					{
						LatesWalkingOrientation = Quaternion.LookRotation(SmoothedNormMoveVector);
					}
					else
					{
						LatesWalkingOrientation = Quaternion.Euler(new Vector3(0, MyCover.transform.eulerAngles.y, 0));
					}
				}

				transform.rotation = Quaternion.Lerp(transform.rotation, LatesWalkingOrientation, deltaTime * 3);
				// Target speed is distance squared / 9, kept between 0.7 and 2; e.g. 4 units away
				// gives 1.78, and 1 unit gives 0.11, raised to 0.7.
				WalkAnimSpeed += 10 * deltaTime * (Mathf.Max(Mathf.Min(Dist2CoverSQR / 9.0f, 2.0f), 0.7f) - WalkAnimSpeed);
			}
			else
			{
				WalkAnimSpeed += 10 * deltaTime * (0 - WalkAnimSpeed);
			}

			float Fv = Vector3.Dot(HelperWalkForward.forward, SmoothedNormMoveVector);
			float Fh = Vector3.Dot(HelperWalkForward.right, SmoothedNormMoveVector);
			// Sends squared distance / 3; e.g. 3 units away gives 3.
			AnimatorComponent.SetFloat(DistHash, Dist2CoverSQR / 3);
			AnimatorComponent.SetFloat(VSpeedHash, Fv * WalkAnimSpeed);
			AnimatorComponent.SetFloat(HSpeedHash, Fh * WalkAnimSpeed);

			// The agent is moved to the script-driven position, and only its navmesh height is
			// taken back.
			AgentComponent.nextPosition = transform.position;
			transform.position = new Vector3(transform.position.x, AgentComponent.nextPosition.y, transform.position.z);
			// If the agent's position differs from the transform by more than MinDist2FixedPoint,
			// LateUpdate is given the agent's position and facing to move toward.
			if ((AgentComponent.nextPosition - transform.position).sqrMagnitude > MinDist2FixedPoint * MinDist2FixedPoint)
			{
				SetFixPos(AgentComponent.nextPosition, 0);
				SetFixRot(LatesWalkingOrientation, 0);
			}
		}
	}

	/// <summary>
	/// Runs in order: a reserved cover comes first, then a stale target is dropped, then a target
	/// is chosen by priority, then a cover for that target, and last a normal-distance cover as
	/// fallback.
	/// </summary>
	public void AI_SelectEnemyAndCover()
	{
		if (IsDead)
		{
			return;
		}

		// Goto later cover
		if (MyLaterCover != null)
		{
			OccupyNewCover(MyLaterCover);
			MyLaterCover = null;
			return;
		}

		StrikerCover Chosenone = null;

		#region Check if current engaged enemy is not Invalid anymore

		if (EngagedChar != null)
		{
			// The target is dropped if this cover is not an engaged-distance cover, if the target
			// died, or if the engagement has lasted past MaxEngagingTime; dropping it restarts the
			// timer.
			if (!MyCover.IsEngagedDistCover || EngagedChar.IsDead || EngagingTimer > MaxEngagingTime)
			{
				EngagedChar = null;
				EngagingTimer = 0;
			}
			else
			{
				// if defender is valid (exists and alive and revealed), then shootable by current cover should be checked
				BotDefenderTerrorist TargetDefender = (BotDefenderTerrorist)EngagedChar;
				bool Invalid = true;
				foreach (var cov in TargetDefender.ShootableCovers)
				{
					if (MyCover == cov)
					{
						Invalid = false;
						break;
					}
				}
				if (Invalid)
				{
					EngagedChar = null;
					EngagingTimer = 0;
				}
			}

		}

		#endregion

		#region Select highest priority enemy

		// Filled in priority order. The four conditions exclude one another, so each defender is
		// added at most once.
		List<BotDefenderTerrorist> HighPriorityDefenders = new List<BotDefenderTerrorist>();

		// Priority #0.5: currently engaged
		if (EngagedChar != null)
		{
			HighPriorityDefenders.Add((BotDefenderTerrorist)EngagedChar);
		}
		// Priority #1: Revealed and engaged with me!
		else
		{
			foreach (BotDefenderTerrorist defender in DefenderBots)
			{
				if (defender.IsDead || !defender.IsRevealed || defender.EngagedChar == null)
				{
					continue;
				}
				if (defender.EngagedChar == this)
				{
					HighPriorityDefenders.Add(defender);
					continue;
				}
			}

			// Priority #2: Revealed and engaged with player
			foreach (BotDefenderTerrorist defender in DefenderBots)
			{
				if (defender.IsDead || !defender.IsRevealed || defender.EngagedChar == null)
				{
					continue;
				}
				if (defender.EngagedChar.IsPlayer())
				{
					HighPriorityDefenders.Add(defender);
					continue;
				}
			}
			// Priority #3: Revealed and engaged with another striker
			foreach (BotDefenderTerrorist defender in DefenderBots)
			{
				if (defender.IsDead || !defender.IsRevealed || defender.EngagedChar == null)
				{
					continue;
				}
				if (!defender.EngagedChar.IsPlayer() && defender.EngagedChar != this)
				{
					HighPriorityDefenders.Add(defender);
					continue;
				}
			}
			// Priority #4: Covered and shootable from the current cover
			foreach (BotDefenderTerrorist defender in DefenderBots)
			{
				// Hidden defenders count only when this bot's current cover is in their shootable
				// list.
				if (defender.IsDead || defender.IsRevealed)
				{
					continue;
				}
				if (defender.ShootableCovers.IndexOf(MyCover) >= 0)
				{
					HighPriorityDefenders.Add(defender);
					continue;
				}
			}
		}

		#endregion

	#region Select cover (personal)

		foreach (BotDefenderTerrorist defender in HighPriorityDefenders)
		{

			#region Do not leave this cover
			// If the current cover can shoot this defender and is engaged-distance, the bot keeps
			// it and takes that defender.
			bool FixedPosMode = true;
			foreach (var cov in defender.ShootableCovers)
			{
				if (MyCover == cov)
				{
					FixedPosMode = false;
				}
			}
			if (MyCover != null && MyCover.IsEngagedDistCover && FixedPosMode == false)
			{
				EngagedChar = defender;
				Chosenone = MyCover;
				break;
			}
			#endregion

			#region Overide Cover?

			// cover is Selected, check if we need to overide this with a cover that is closer to the player
			float ShortestDist = 1e8f;
			// This distance doesn't depend on the cover. Within about 1.41 units of the player
			// camera no override cover is picked for any defender.
			float Dist2MeSqr = (PlayerAssets.Me.FPSCamera.transform.position - transform.position).sqrMagnitude;
			foreach (var cov in defender.ShootableCovers)
			{
				if (cov.IsEngagedDistCover &&
					(cov.IsOccupied == false) &&
					2.0f < Dist2MeSqr &&
					cov.Dist2PlayerSQR < ShortestDist)
				{
					Chosenone = cov;
					ShortestDist = cov.Dist2PlayerSQR;
				}
			}
			// The first defender that gets a cover wins, so list order decides the target.
			if (Chosenone != null)
			{
				EngagedChar = defender;
				break;
			}

			#endregion
		}

		#endregion

		#region Select Center-Range, No-Ordered cover

		// Select cover if we could not yet
		if (Chosenone == null)
		{
			// Try not to change Cover type
			if (MyCover == null || !MyCover.IsNormalDistCover)
			{
				// Anywhere Closer
				float ShortestDist = 1e8f;
				foreach (var cov in StrikeCoverManager.Me.NormalDistCovers)
				{
					if (!cov.IsOccupied && cov.Dist2PlayerSQR < ShortestDist)
					{
						Chosenone = cov;
						ShortestDist = cov.Dist2PlayerSQR;
					}
				}
			}
		}

		#endregion

		// Runs before the cover changes, so a kept cover still has its stance and orientation
		// refreshed.
		FixStanceAndOrientation();

		if (Chosenone != null)
		{
			OccupyNewCover(Chosenone);
		}
		else
		{
			return;
		}
	}

	public void AI_MainCoverInstant()
	{
		if (IsDead)
		{
			return;
		}

		// When the weapon is empty, this raises the reload flag and the OutOfAmmo event and starts
		// a reload.
		if (Weapon != null && Weapon.OutOfAmmo)
		{
			Reload = true;
			PlayMaker.Fsm.Event("OutOfAmmo");
			Weapon.Reload();
			return;
		}
	}

	public void AI_MainCoverDelayed()
	{
		if (IsDead)
		{
			return;
		}

		if (EngagedChar != null && MyCover != null)
		{
			// Timers at twice the duration switch off LateUpdate corrections while shooting, so
			// they don't pull the aim.
			FixedPosCoolDownTimer = 2 * FixedPosCoolDownDuration;
			FixedRotCoolDownTimer = 2 * FixedRotCoolDownDuration;

			Shooting = true;
			// The burst count comes from the weapon; AI_Shooting counts it down through Shoot.
			BurstBullets = Weapon.BurstBulletsRND;

			if (EngagedCharOrient == EnemyOrient.Front)
			{
				PlayMaker.Fsm.Event("EngageFrontEnemy");
			}
			else
			{
				Unhide = true;
				PlayMaker.Fsm.Event("EngageBackEnemy");
			}
		}
		else
		{
			return;
		}
	}

	public void AI_Shooting()
	{
		if (IsDead)
		{
			return;
		}

		if (EngagedChar != null && !EngagedChar.IsDead)
		{
			Shoot();

			if (BurstBullets <= 0 || Weapon.OutOfAmmo)
			{
				Shooting = false;

				// Unhide is set only for back enemies, so it tells which shooting branch is
				// ending.
				if (!Unhide)
				{
					PlayMaker.Fsm.Event("FinishedFrontShooting");
				}
				else
				{
					PlayMaker.Fsm.Event("FinishedBackShooting");
				}
			}
		}
		else
		{
			Unhide = false;
			Shooting = false;
			// With no live target, both finish events are sent; the FSM reacts only to the one its
			// current state handles.
			PlayMaker.Fsm.Event("FinishedFrontShooting");
			PlayMaker.Fsm.Event("FinishedBackShooting");
			return;
		}
	}

	public void AI_Reloading()
	{
		if (IsDead)
		{
			return;
		}

		Weapon.Reload();

		Reload = false;

		PlayMaker.Fsm.Event("FinishedReloading");
	}

	#endregion

	#endregion

	#region Occupy Functions

	/// <summary>
	/// Frees any earlier reservation before replacing it; null just clears it.
	/// </summary>
	public void OccupyLater(StrikerCover newCover)
	{
		if (MyLaterCover != null)
			MyLaterCover.UnOccupy();
		MyLaterCover = newCover;
		if (newCover == null)
		{
			return;
		}

		MyLaterCover.Occupy(this);
	}

	/// <summary>
	/// Null releases the current cover and stops there, which is how a dead bot frees its spot.
	/// </summary>
	public void OccupyNewCover(StrikerCover newCover)
	{
		if (newCover == MyCover)
			return;

		// forget current cover
		if (MyCover != null)
		{
			MyCover.UnOccupy();
		}

		// change the cover
		MyCover = newCover;
		if (newCover == null)
		{
			return;
		}
		MyCover.Occupy(this);

		// misc
		FixedPosCoolDownTimer = 2 * FixedPosCoolDownDuration;
		FixedRotCoolDownTimer = 2 * FixedRotCoolDownDuration;
		AgentComponent.avoidancePriority = 50;
		AgentComponent.Resume();
		// Cleared so AI_GoingToCover walks again instead of reporting arrival at once.
		InsideCover = false;
		AgentComponent.SetDestination(MyCover.transform.position);
		FixStanceAndOrientation();

		// fallback
		PlayMaker.Fsm.Event("FallBack");
	}

	#endregion

	#region Overriden functions

	/// <summary>
	/// On death both the held cover and any reserved cover are released, so other strikers can take
	/// them.
	/// </summary>
	public override void ApplyDamage(float damage, bool headShot, Character shooter, Transform shooterTrans, Vector3 position, BotBodyPart.BodyMaterial bodyMat)
	{
		base.ApplyDamage(damage, headShot, shooter, shooterTrans, position, bodyMat);
		if (IsDead)
		{
			OccupyNewCover(null);
			OccupyLater(null);
		}
	}

	/// <summary>
	/// Used by the defender priority scans, where strikers must not count as the player.
	/// </summary>
	public override bool IsPlayer()
	{
		return false;
	}

	public override bool IsDefender()
	{
		return false;
	}

	public override bool IsStriker()
	{
		return true;
	}

	#endregion
}
