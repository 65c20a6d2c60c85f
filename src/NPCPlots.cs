using System.Collections.Generic;
using PlotBehaviourTree;
using UnityEngine;

public class NPCPlots : MonoBehaviour {

	/// <summary>
	/// Points at the first NPCPlots to run Awake; any later instance leaves it unchanged.
	/// </summary>
	public static NPCPlots I;

	public List<NPC> NPCs = new List<NPC>();

	/// <summary>
	/// Member names double as action identifiers: each ActionNode gets them through ToString, so
	/// renaming a member changes the strings stored in every plot node.
	/// </summary>
	public enum KMSActions {
		MOVE_TO,
		DO_GENERIC_ACTION,
		GUIDE_PERSON_LOCATION,
		
	}

	private void Awake() {
		// Only the first instance claims I; a second NPCPlots in the scene still exists but is not
		// reachable through I.
		if (I == null) {
			I = this;
		}
	}

	/// <summary>
	/// Must run after TownSceneManager.I is assigned and its NPCPrefab and Characters are set,
	/// since every spawn below reads them. Each call spawns another full set of six NPCs, so
	/// calling it twice duplicates the cast.
	/// </summary>
	public void Setup() {
		//init policeman
		PlotNode policemanPlot = new SequencerNode("Policeman day",
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.SCHOOL),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Checking school", 2.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.PUB),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Time for a beer", 5.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.COMMERCIAL_CENTER),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Time for a piss", 3.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.POLICE),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Work is over!", 2.0f));
		// The policeman plot above visits the school, pub, commercial center and police station in
		// that listed order. Each MOVE_TO node carries a location, and each DO_GENERIC_ACTION node
		// passes the action name twice plus a message and a float. Every NPC's PlotManager is
		// built with the same second argument, 1; only the plot differs.
		PlotManager policemanPm = new PlotManager(policemanPlot, 1);

		// Each NPC is a fresh clone of the shared prefab. If the prefab lacks an NPC component,
		// GetComponent returns null and the Setup call below would fail.
		Transform policemanPref = Instantiate<Transform>(TownSceneManager.I.NPCPrefab);
		policemanPref.SetParent(TownSceneManager.I.Characters);
		NPC policeman = policemanPref.GetComponent<NPC>();
		// The starting point need not match the first MOVE_TO: the policeman begins at the police
		// station and first walks to the school.
		policeman.Setup(NPC.NPCName.POLICEMAN, policemanPm, TT.FinNum.One, TownMap.PoliceStation());

		//init drug dealer
		PlotNode drugDealerPlot = new SequencerNode("Drug dealer day", new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.PLAZA),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Selling happiness to the people!", 7.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.PUB),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Selling happiness to the drinkers!", 3.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.SCHOOL),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Selling happiness to kids!", 2.0f));
		PlotManager drugDealerPm = new PlotManager(drugDealerPlot, 1);
		
		Transform drugDealerPref = Instantiate<Transform>(TownSceneManager.I.NPCPrefab);
		drugDealerPref.SetParent(TownSceneManager.I.Characters);
		NPC drugDealer = drugDealerPref.GetComponent<NPC>();
		// Unlike the policeman, the drug dealer starts at the plaza, which is also its first
		// MOVE_TO target.
		drugDealer.Setup(NPC.NPCName.DRUG_DEALER, drugDealerPm, TT.FinNum.Three, TownMap.Plaza());

		//init bully
		PlotNode bullyPlot = new SequencerNode("Bully day", new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.SPORT_YARD),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Searching for kids to beat up!!", 5.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.COMMERCIAL_CENTER),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Lets go steal something!", 5.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.SCHOOL_YARD),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Picking up some weakling to bully!", 5.0f));
		PlotManager bullyPm = new PlotManager(bullyPlot, 1);
		
		Transform bullyPref = Instantiate<Transform>(TownSceneManager.I.NPCPrefab);
		bullyPref.SetParent(TownSceneManager.I.Characters);
		NPC bully = bullyPref.GetComponent<NPC>();
		bully.Setup(NPC.NPCName.BULLY, bullyPm, TT.FinNum.One, TownMap.School());

		//init boyfriend
		PlotNode boyfriendPlot = new SequencerNode("Boyfriend day", new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.PUB),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Lets get ideas rolling!", 5.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.PLAZA),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Lets get some new \"friends\"!", 5.0f));
		// The boyfriend's plot is the shortest, with four nodes: pub, then plaza.
		PlotManager boyfriendPm = new PlotManager(boyfriendPlot, 1);
		
		Transform boyfriendPref = Instantiate<Transform>(TownSceneManager.I.NPCPrefab);
		boyfriendPref.SetParent(TownSceneManager.I.Characters);
		NPC boyfriend = boyfriendPref.GetComponent<NPC>();
		boyfriend.Setup(NPC.NPCName.BOYFRIEND, boyfriendPm, TT.FinNum.Three, TownMap.Pub());

		//init uncle
		PlotNode unclePlot = new SequencerNode("Uncle day", new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.PUB),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Need some booze to start the day well!", 5.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.HOSPITAL),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Lets go get some chemicals!", 5.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.HOME),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Here is your beloved uncle again!", 5.0f));
		PlotManager unclePm = new PlotManager(unclePlot, 1);
		
		Transform unclePref = Instantiate<Transform>(TownSceneManager.I.NPCPrefab);
		unclePref.SetParent(TownSceneManager.I.Characters);
		NPC uncle = unclePref.GetComponent<NPC>();
		uncle.Setup(NPC.NPCName.UNCLE, unclePm, TT.FinNum.Two, TownMap.Home());

		//init tom
		PlotNode tomPlot = new SequencerNode("Toms day", new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.TOMS_HOUSE),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Ok, lets go to school today too :-( ", 5.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.SCHOOL),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Time for some sport!", 5.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.SCHOOL_YARD),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "School is over for today!", 5.0f),
			new ActionNode(KMSActions.MOVE_TO.ToString(), TownMap.Location.SPORT_YARD),
			new ActionNode(KMSActions.DO_GENERIC_ACTION.ToString(), KMSActions.DO_GENERIC_ACTION.ToString(), "Back home now!", 5.0f));
		// Tom's plot has eight nodes and ends with a MOVE_TO to the sport yard followed by the
		// message about going home.
		PlotManager tomPm = new PlotManager(tomPlot, 1);
		
		Transform tomPref = Instantiate<Transform>(TownSceneManager.I.NPCPrefab);
		tomPref.SetParent(TownSceneManager.I.Characters);
		NPC tom = tomPref.GetComponent<NPC>();
		// Tom starts at his house, the same place his first MOVE_TO targets.
		tom.Setup(NPC.NPCName.TOM, tomPm, TT.FinNum.Two, TownMap.TomsHouse());
	}
}
