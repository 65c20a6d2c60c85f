/*
 * Runs the problem loop of the town scene: it starts one problem at a time, makes the open problem
 * worse over time, and matches the player's building visits and NPC meetings against the problem's
 * solution atoms. Update does nothing unless the town state is RUNNING, so time spent with the
 * problem panel open does not count. Player actions arrive through PlayerDidSomething, which
 * checks negative atoms first and then positive ones, and hands matches to SolvedAStep. Every
 * outcome is reported through SendMessageOnAtom or a KMSMessage, and
 * ProblemPanelManager.I.UpdateDescriptionAndState is called so the panel shows the new state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
//-----------------------------------------------------------------------------------------
public class ProblemGenerator : MonoBehaviour
{
	/// <summary>
	/// Singleton reference; Awake only sets it when it is still null, so the first instance to wake
	/// is kept.
	/// </summary>
	public static ProblemGenerator I;
	[TextArea(3, 10)]
	public string PDebug = string.Empty;

	/// <summary>
	/// Makes the first generated problem always be SpecialProblemForCharacter; the flag is used up
	/// on that first draw even when that type is already in AllProblems.
	/// </summary>
	public bool PlayedSpecialProblemForCharacter = false;
	public Problem.ProblemType SpecialProblemForCharacter = Problem.ProblemType.NONE;
	/// <summary>
	/// Refreshed every frame while a problem is current and on each player action, so the
	/// NewProblemCheckTime wait only counts down once no problem is open.
	/// </summary>
	public float LastTimeGeneratedProblem;
	/// <summary>
	/// Seconds accumulated toward the next worsening; ProblemPanelManager divides it by
	/// ProblemGetWorseTime to fill the on-screen timer.
	/// </summary>
	public float LastTimeProblemsGotWorse;
	public List<Problem> AllProblems = new List<Problem>();
	public Dictionary<Problem, string> ProblemMessages = new Dictionary<Problem, string>();
	public Problem CurrentProblem;
	bool setupped = false;
	//-----------------------------------------------------------------------------------------
	void Awake()
	{
		if (I == null)
			I = this;
		setupped = false;
		LastTimeProblemsGotWorse = 0f;
	}
	//-----------------------------------------------------------------------------------------
	void Update()
	{
		if (TownSceneManager.I.TownState != TownSceneManager.TownSceneState.RUNNING) return;
		if (!setupped)
		{
			// Subscribes once, on the first frame the town is running, so building entries reach
			// PlayerDidSomething.
			PlayerController.I.PlayerEnteredBuildingEvent += PlayerEnteredBuilding;
			setupped = true;
		}
		if (CurrentProblem != null)
		{
			LastTimeProblemsGotWorse += Time.deltaTime;
			LastTimeGeneratedProblem = Time.time;
			if (LastTimeProblemsGotWorse > TownSceneManager.I.ProblemGetWorseTime)
			{
				LastTimeProblemsGotWorse = 0f;
				// Gravity steps from 0 to 3. For example, a gravity of 2 becomes 3, the
				// description changes and a message is shown; a gravity of 3 becomes 4, which
				// fails the test below and ends the problem negatively.
				int currentGravity = (int) CurrentProblem.Gravity;
				currentGravity++;
				if (currentGravity < 4)
				{
					string whatWas = CurrentProblem.GetDescription();
					CurrentProblem.Gravity = (TT.FinNum) currentGravity;
					ProblemPanelManager.I.ShortFormProblemDescription.text = CurrentProblem.GetDescription();
					var m = new KMSMessage();
					m.MesssageObject = PlayerController.I.Sprite.sprite;
					m.Description = "Your problem got worse :-(";
					m.SecondMessage = $"Was:\n {whatWas}";
					m.Finale = $"Now is:\n{CurrentProblem.GetDescription()}";
					int f = (int) ProblemGenerator.I.CurrentProblem.Gravity;
					// Looks up the colour field named ProblemGravity plus the new gravity value,
					// so TownSceneManager needs ProblemGravity1 to ProblemGravity3.
					m.BackgroundTopColor = (Color) typeof(TownSceneManager).GetField("ProblemGravity" + f).GetValue(TownSceneManager.I);
					MessageManager.Message(m);
				}
				else
				{
					// Game Over
					CurrentProblem.State = Problem.ProblemState.SOLVED_NEGATIVELY;
					CurrentProblem.InfluenceStateOfMind();
					DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.NegativeEnding);
					MessageManager.Message(new KMSMessage()
					{
						Cover = "Problem left to rot :-(",
						Description = CurrentProblem.GetDescription(),
						MesssageObject = PlayerController.I.Sprite.sprite,
						MesssageObjectLabel = "Passive",
						SecondMessage = "If you leave a problem worsen, it will end up in disaster.",
						Finale = CurrentProblem.NegativeMorale,
						SuspendPlay = true,
						GotoSoM = true,
						BackgroundTopColor = TownSceneManager.I.ProblemGravity3,
						KMSMessageType = KMSMessage.Type.NEGATIVE_COMPLETION,
						LearnMoreLink = CurrentProblem.LearnMoreAdditional
					});
					CurrentProblem = null;
					ProblemPanelManager.I.UpdateDescriptionAndState();
					return;
				}
			}
		}
		// New problems
		if (CurrentProblem == null && Time.time - LastTimeGeneratedProblem > TownSceneManager.I.NewProblemCheckTime)
		{
			var types = Enum.GetValues(typeof(Problem.ProblemType));
			// The draw covers every enum value but NONE, the first. If the type was already used,
			// nothing is generated and the timestamp is not reset, so the draw repeats on the next frame.
			var type = (Problem.ProblemType) types.GetValue(UnityEngine.Random.Range(1, types.Length));
			// On the first draw the random type is replaced by the special type, whatever the
			// random pick was.
			if (!PlayedSpecialProblemForCharacter)
			{
				PlayedSpecialProblemForCharacter = true;
				type = SpecialProblemForCharacter;
			}
			bool alreadyOpen = false;
			// A type is never generated twice: any problem ever added to AllProblems blocks its
			// type, whether it is still open or not.
			foreach (var p in AllProblems)
			{
				if (p.Type == type)
				{
					alreadyOpen = true;
					break;
				}
			}
			if (!alreadyOpen)
			{
				CurrentProblem = Problem.GenerateProblem(type);
				AllProblems.Add(CurrentProblem);
				NewProblemGoesLive();
			}
		}
	}
	//-----------------------------------------------------------------------------------------
	public void NewProblemGoesLive()
	{
		// Resets the wait for new problems; opening the panel freezes the town, so the timers stop
		// until it closes.
		LastTimeGeneratedProblem = Time.time;
		ProblemPanelManager.I.UpdateDescriptionAndState();
		PlayerController.I.State = PlayerController.PlayerState.RAISE_EVENT_SUSPENDED;
		ProblemPanelManager.I.DoOpenOrClose(true);
		ProblemPanelManager.I.UpdateDescriptionAndState();
	}
	//-----------------------------------------------------------------------------------------
	public void UpdateDebug()
	{
		// Builds the inspector text PDebug: title, description, solution type, state, gravity,
		// then each atom as its place if set, otherwise its character, followed by its Solved
		// flag.
		if (CurrentProblem != null)
		{
			PDebug = CurrentProblem.Title;
			PDebug += "\n" + CurrentProblem.GetDescription() + " SOLUTION: "
				+ CurrentProblem.Solution + "\nSTATE: "
				+ CurrentProblem.State + " GRAVITY: " + CurrentProblem.Gravity + "\n\nPOS:\n";
			foreach (var a in CurrentProblem.PositiveSolutionAtoms)
				PDebug +=
					(a.PlaceToVisit != TownMap.Location.NONE ? "" + a.PlaceToVisit : (""
					+ a.CharacterToVisit)) + " " + a.Solved + " ";
			PDebug += "\n\nNEG:\n";
			if (CurrentProblem.NegativeSolutionAtoms != null)
			{
				foreach (var a in CurrentProblem.NegativeSolutionAtoms)
					PDebug +=
						(a.PlaceToVisit != TownMap.Location.NONE ? "" + a.PlaceToVisit : (""
						+ a.CharacterToVisit)) + " " + a.Solved + " ";
			}
			else PDebug += "\n\nNEG:\nNo negative solutions.";
		}
		else
		{
			PDebug = "No open problem.";
		}
		PDebug += "\nAllproblems: " + AllProblems.Count;
	}
	//_________________________________________________________________________________________
	public void NPCMetPlayerEvent(NPC npc)
	{
		// An NPC meeting passes no location, so only the atoms' CharacterToVisit can match.
		PlayerDidSomething(TownMap.Location.NONE, npc);
	}
	//_________________________________________________________________________________________
	void PlayerEnteredBuilding(TownMap.Location location)
	{
		// A building entry passes no NPC, so only the atoms' PlaceToVisit can match.
		PlayerDidSomething(location, null);
	}
	//_________________________________________________________________________________________
	void PlayerDidSomething(TownMap.Location location, NPC npc)
	{
		// Actions only count while the problem is OPEN; during the introduction panels they are
		// ignored.
		if (CurrentProblem != null && CurrentProblem.State == Problem.ProblemState.OPEN)
		{
			// Any action also restarts the new-problem wait.
			LastTimeGeneratedProblem = Time.time;
			// 1) Check negative solutions
			ProblemAtom negativeSolutionAtom = null;
			if (CurrentProblem.NegativeSolutionAtoms != null)
			{
				foreach (var c in CurrentProblem.NegativeSolutionAtoms)
				{
					// Negative atoms are checked before positive ones, so a place or person listed
					// in both ends the problem negatively.
					if ((location != TownMap.Location.NONE && c.PlaceToVisit == location) || (npc != null && c.CharacterToVisit == npc.CharacterName))
					{
						negativeSolutionAtom = c;
						break;
					}
				}
				if (negativeSolutionAtom != null)
				{
					CurrentProblem.State = Problem.ProblemState.SOLVED_NEGATIVELY;
					// The description is taken after the state change but before
					// InfluenceStateOfMind, and the message shows it as the text of the problem.
					string whatWas = CurrentProblem.GetDescription();
					CurrentProblem.InfluenceStateOfMind();
					DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.NegativeEnding);
					SendMessageOnAtom(whatWas, negativeSolutionAtom, negativeSolutionAtom.SuccessFeedback, CurrentProblem.NegativeMorale, true, KMSMessage.Type.NEGATIVE_COMPLETION, CurrentProblem.LearnMoreAdditional);
					CurrentProblem = null;
					ProblemPanelManager.I.UpdateDescriptionAndState();
					return;
				}
			}
			// 2) Check positive steps
			ProblemAtom solved = null;
			// Picks the first positive atom in list order that matches the action, even if it is
			// already solved.
			foreach (var sa in CurrentProblem.PositiveSolutionAtoms)
			{
				if ((location != TownMap.Location.NONE && sa.PlaceToVisit == location) || (npc != null && sa.CharacterToVisit == npc.CharacterName))
				{
					solved = sa;
					break;
				}
			}
			if (solved != null)
			{
				// Special case - just do any step
				if (CurrentProblem.Solution == Problem.SolutionType.ANYONE)
				{
					// With ANYONE the matched atom is solved directly; if it was already solved,
					// SolvedAStep shows the already-solved message.
					SolvedAStep(solved);
					return;
				}
				else if (CurrentProblem.Solution == Problem.SolutionType.SEQUENCE)
				{
					// rightStep is the first unsolved atom in list order. actuallySolvedStep is
					// rightStep when the action matches it, else the last atom matching the
					// action. Because && binds tighter than ||, the unsolved test applies only to
					// place matches, so a character match counts even if that atom is solved.
					ProblemAtom rightStep = null;
					ProblemAtom actuallySolvedStep = null;
					foreach (var a in CurrentProblem.PositiveSolutionAtoms)
					{
						if (actuallySolvedStep != null && actuallySolvedStep == rightStep)
							break;
						if (!a.Solved && rightStep == null)
							rightStep = a;
						if (!a.Solved && a.PlaceToVisit != TownMap.Location.NONE
							&& a.PlaceToVisit == solved.PlaceToVisit
							|| a.CharacterToVisit != NPC.NPCName.NONE
							&& solved.CharacterToVisit == a.CharacterToVisit)
							actuallySolvedStep = a;
					}
					Debug.Log("solved.PlaceToVisit " + solved.PlaceToVisit);
					if (rightStep != null)
						Debug.Log("atomToBeSolved.PlaceToVisit " + rightStep.PlaceToVisit);
					if (actuallySolvedStep != null)
						Debug.Log("atomActuallySolved.PlaceToVisit " + actuallySolvedStep.PlaceToVisit);
					// Example with atoms A (bank) and B (school), both unsolved: entering the
					// school sets rightStep to A and actuallySolvedStep to B, so a wrong-step
					// message is sent. Once A is solved, entering the school makes both B, and the
					// step is solved. Entering the bank again then leaves actuallySolvedStep null,
					// so A is passed on and reported as already solved.
					if (actuallySolvedStep != null && rightStep != actuallySolvedStep)
						// Problem! every time you try something you have to also take the initial step
						SendMessageOnAtom(CurrentProblem.GetDescription(), solved, "Must do something else before ...", null, false, KMSMessage.Type.WRONG_STEP, CurrentProblem.LearnMoreAdditional);
					else SolvedAStep(actuallySolvedStep ?? solved);
				}
			}
		}
	}
	//-----------------------------------------------------------------------------------------
	void SendMessageOnAtom(string message, ProblemAtom atom, string secondMessagePart, string finale, bool GotoSoM,  KMSMessage.Type type, string learnMore)
	{
		var kms = new KMSMessage();
		// The cover line depends on the message type; GENERIC leaves it unset.
		switch (type)
		{
			case KMSMessage.Type.POSITIVE_STEP:
				kms.Cover = "Solved one step of the problem!!!";
				break;
			case KMSMessage.Type.POSITIVE_COMPLETION:
				kms.Cover = "You found the right people to help you!!!";
				break;
			case KMSMessage.Type.NEGATIVE_COMPLETION:
				kms.Cover = "You solved it but you feel even worse";
				break;
			case KMSMessage.Type.GENERIC:
				break;
			case KMSMessage.Type.WRONG_STEP:
				kms.Cover = "Almost there ...";
				break;
		}
		Sprite messageObject = null;
		string messageObjectLabel = null;
		// An atom with a character shows that character's sprite; otherwise its place is used.
		if (atom.CharacterToVisit != NPC.NPCName.NONE)
		{
			// CharactersByname is keyed by the enum name of the character.
			messageObject = TownSceneManager.I.CharactersByname[atom.CharacterToVisit.ToString()];
			messageObjectLabel = "You met: " + atom.CharacterToVisit.ToString();
		}
		else
		{
			// Reads the TownSceneManager field whose name is exactly the location's enum name and
			// expects a SpriteRenderer there.
			messageObject = ((SpriteRenderer) typeof(TownSceneManager).GetField(atom.PlaceToVisit.ToString()).GetValue(TownSceneManager.I)).sprite;
			messageObjectLabel = "You got in: " + atom.PlaceToVisit.ToString();
			// These four locations are activities rather than buildings, so the label says "You
			// did" instead of "You got in".
			if (atom.PlaceToVisit == TownMap.Location.USE_SMARTPHONE || atom.PlaceToVisit == TownMap.Location.CURATE_MY_LOOKS
				||  atom.PlaceToVisit == TownMap.Location.MOVIES_MUSIC_READING || atom.PlaceToVisit == TownMap.Location.SOCIAL_NETWORK_ACTIVITY)
				messageObjectLabel = "You did: " + atom.PlaceToVisit.ToString();
		}
		kms.Description = message;
		kms.MesssageObject = messageObject;
		kms.MesssageObjectLabel = messageObjectLabel;
		kms.SecondMessage = secondMessagePart;
		kms.Finale = finale;
		// Every message from here suspends play; GotoSoM is set only for endings.
		kms.SuspendPlay = true;
		kms.GotoSoM = GotoSoM;
		kms.KMSMessageType = type;
		kms.LearnMoreLink = learnMore;
		MessageManager.Message(kms);
	}
	//-----------------------------------------------------------------------------------------
	void SolvedAStep(ProblemAtom solved)
	{
		// An atom already solved changes nothing and only brings the "already solved" message.
		if (!solved.Solved)
		{
			solved.Solved = true;
			// Tells the tutorial that the player has solved a step.
			Tutorial.I.SolvedAtLeastOneStep = true;
			// The problem is solved once every positive atom is solved; negative atoms play no
			// part.
			if (CurrentProblem.PositiveSolutionAtoms.All(c => c.Solved))
			{ // TOTAL SOLUTION FOUND
				CurrentProblem.State = Problem.ProblemState.SOLVED_POSITIVELY;
				CurrentProblem.InfluenceStateOfMind();
				DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.PositiveEnding);
				GameSession.I.PositivelySolvedProblems++;
				// The game is won on the third positive solution: the counter reaching 3 is the
				// first value above 2.
				if (GameSession.I.PositivelySolvedProblems > 2)
				{
					TownSceneManager.I.PlayState = TownSceneManager.GamePlayState.WON;
				}
				SendMessageOnAtom(CurrentProblem.GetDescription(), solved, solved.SuccessFeedback, CurrentProblem.PositiveMorale, true, KMSMessage.Type.POSITIVE_COMPLETION, CurrentProblem.LearnMoreAdditional);
				// Clearing the current problem lets the generator start a new one after
				// NewProblemCheckTime.
				CurrentProblem = null;
			}
			else
			{
				DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.PositiveStep);
				SendMessageOnAtom(CurrentProblem.GetDescription() + ":", solved, solved.SuccessFeedback, null, false, KMSMessage.Type.POSITIVE_STEP, CurrentProblem.LearnMoreAdditional);
			}
		}
		else SendMessageOnAtom(CurrentProblem.GetDescription() + ":", solved, "It was already solved - find the next step!", null, false, KMSMessage.Type.WRONG_STEP, CurrentProblem.LearnMoreAdditional);
		// Refreshes the panel in every case; with no current problem it shows the no-problem
		// state.
		ProblemPanelManager.I.UpdateDescriptionAndState();
	}
}
