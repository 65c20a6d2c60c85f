/*
 * Builds the game's narrative problems from a fixed catalogue and applies their outcome to the
 * player's scores. GenerateProblem picks a case by ProblemType and fills in the texts, solution
 * atoms and tags. It then calls Setup, which logs missing parts and gathers the locations and NPCs
 * the atoms name, and returns the problem in BEING_INTRODUCED. Gravity selects which of four
 * description tiers GetDescription returns, and every assignment to it asks ProblemPanelManager to
 * update. Once State holds a solved value, InfluenceStateOfMind adds the positive or negative
 * deltas to the four GameSession scores, clamped to 0..9. ProblemAtom supplies the place or
 * character for each solution step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a problem that can be solved in several ways.
/// </summary>
public class Problem
{
    /// <summary>
    /// GenerateProblem has a case for every member except NONE. NONE, or any cast value outside the
    /// declared members, falls to the default branch and throws.
    /// </summary>
    public enum ProblemType { NONE, HUNGRY, BULLIED_GENERIC, BULLIED_NEGLECT, BEATEN_AT_HOME, NOSTUDY_AT_HOME, SEXUALLY_MOLESTED_AT_HOME
        , PROHIBITED_FRIENDS, GUY_FROM_SOCIAL,  FAMILY_BREAK_UP_AND_ABUSE, HOME_OF_UNKOWN_GUY
        , SPORT_WITH_FRIENDS, SOCIAL_AS_POSITIVE, SCHOOL_AS_SUPPORT}
    /// <summary>
    /// Stored as given and not read anywhere in this class. In the factory only HUNGRY and
    /// PROHIBITED_FRIENDS use ANYONE; every other case uses SEQUENCE.
    /// </summary>
    public enum SolutionType { SEQUENCE, ANYONE }
    /// <summary>
    /// BEING_INTRODUCED is the first member, so it is already the default value of State;
    /// GenerateProblem still sets it explicitly. InfluenceStateOfMind acts only on the two SOLVED
    /// values.
    /// </summary>
    public enum ProblemState { BEING_INTRODUCED, OPEN, SOLVED_POSITIVELY, SOLVED_NEGATIVELY }

    /// <summary>
    /// Backing store for Gravity. It is private and written only through the property setter, so
    /// every change in this class also triggers the panel update.
    /// </summary>
    private TT.FinNum _gravity;

    /// <summary>
    /// Public, so callers move the problem through its states. Its value decides which delta set,
    /// if any, InfluenceStateOfMind applies.
    /// </summary>
    public ProblemState State;
    /// <summary>
    /// Set by the constructor, and its name becomes the fallback tier-0 text there.
    /// </summary>
    public ProblemType Type;
    public SolutionType Solution;

    /// <summary>
    /// Required by Setup and also printed in its incomplete-story log, so an empty title gives a
    /// log line with no name.
    /// </summary>
    public string Title;
    /// <summary>
    /// Four text tiers of rising gravity. GetDescription returns the highest tier that gravity
    /// reaches and TT.Ex accepts. Setup requires all four to be non-empty.
    /// </summary>
    public string DescriptionGravity0;
    public string DescriptionGravity1;
    public string DescriptionGravity2;
    public string DescriptionGravity3;

    /// <summary>
    /// Setup requires PositiveMorale but not NegativeMorale, so problems without negative atoms can
    /// leave NegativeMorale unset.
    /// </summary>
    public string PositiveMorale;
    public string NegativeMorale;
    /// <summary>
    /// Required by Setup; apart from that check, nothing in this class reads it.
    /// </summary>
    public string Hint;
    /// <summary>
    /// Only stored; nothing in this class reads it.
    /// </summary>
    public string LearnMoreAdditional;

    /// <summary>
    /// Setup checks only for null, so an empty array passes.
    /// </summary>
    public string[] Tags;

    /// <summary>
    /// Initialised here so Setup can append to them. Each value is held once, with entries from
    /// positive atoms first and then from negative ones.
    /// </summary>
    public List<TownMap.Location> InvolvedLocations = new List<TownMap.Location>();
    public List<NPC.NPCName> InvolvedNPCs = new List<NPC.NPCName>();

    /// <summary>
    /// Steps of the good outcome. Setup requires this array, and the place and character of each
    /// atom feed the involved lists.
    /// </summary>
    public ProblemAtom[] PositiveSolutionAtoms;
    /// <summary>
    /// Added to the matching GameSession scores on a positive outcome, with a cap of 9. No factory
    /// case changes the default of +1.
    /// </summary>
    public int MySelfPosDelta = 1;
    public int SchoolPosDelta = 1;
    public int FriendsPosDelta = 1;
    public int FamilyPosDelta = 1;

    /// <summary>
    /// Optional. SPORT_WITH_FRIENDS, SOCIAL_AS_POSITIVE and SCHOOL_AS_SUPPORT leave it null, and
    /// Setup skips a null array.
    /// </summary>
    public ProblemAtom[] NegativeSolutionAtoms;
    /// <summary>
    /// Added on a negative outcome with a floor of 0. The factory keeps the default of -1 for all
    /// four scores.
    /// </summary>
    public int MySelfNegDelta = -1;
    public int SchoolNegDelta = -1;
    public int FriendsNegDelta = -1;
    public int FamilyNegDelta = -1;

    /// <summary>
    /// Sets only the type, the solution and a fallback tier-0 text. Every other field keeps its
    /// initialiser or default until GenerateProblem fills it, and the involved lists stay empty
    /// unless Setup runs.
    /// </summary>
    public Problem (ProblemType type, SolutionType solution)
    {
        this.Type = type;
        this.Solution = solution;
        // Every factory case overwrites this, so the enum name shows only for problems built
        // directly through this constructor.
        this.DescriptionGravity0 = Type.ToString();
    }

    /// <summary>
    /// A read returns the stored value. Any write also reaches out to the panel manager singleton,
    /// so the setter throws NullReferenceException if ProblemPanelManager.I is null at that moment.
    /// </summary>
    public TT.FinNum Gravity
    {
        get
        {
            return _gravity;
        }
        set
        {
            _gravity = value;
            // Runs on every assignment, even when the new value equals the old one, so the panel
            // update happens each time.
            ProblemPanelManager.I.UpdateDescriptionAndState(false);
        }
    }

    /// <summary>
    /// Creates the problem of the given type
    /// </summary>
    public static Problem GenerateProblem(ProblemType type)
    {
        // Stays null only on the default path, which throws, so the method never returns null.
        Problem problem = null;

        // Each case follows the same order: construct, fill texts, atoms and tags, then call Setup
        // last. Setup reads the atom arrays to build the involved lists and checks the required
        // texts, so calling it earlier would leave the lists empty and log an incomplete story.
        switch(type)
        {
            ///////////////////////////////////////////////////////////////////////////////
            

            case ProblemType.HUNGRY:
                // The only positive atom names a place but no character, so Setup records GRANNY
                // together with NPCName.NONE.
                problem = new Problem(ProblemType.HUNGRY, SolutionType.ANYONE);
                problem.Title = "Hungry";
                problem.DescriptionGravity0 = 
                    "You are hungry and there is no food at home.";
                problem.DescriptionGravity1 = 
                    "You are hungry, alone at home and there is no food.";
                problem.DescriptionGravity2 = 
                    "You are starving, alone at home no food and no money.";
                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.GRANNY, "Great, you ate like a lion.")
                };
                problem.Hint = "Look around some people are always there to help.";
                // A character-only atom and a place-only atom. Traced through Setup, HUNGRY yields
                // InvolvedLocations GRANNY, NONE, DANNYS and InvolvedNPCs NONE, DRUG_DEALER. The
                // Contains checks stop NONE from being added twice.
                problem.NegativeSolutionAtoms = new ProblemAtom[]
                {
                   new ProblemAtom(NPC.NPCName.DRUG_DEALER, "Both of you stole food from the shop."),
                    new ProblemAtom(TownMap.Location.DANNYS, "You stole food from Dannies.")
                };
                problem.PositiveMorale = "Help is closer than you think sometimes.";
                problem.NegativeMorale = "If you choose to do the wrong thing, then you will end up unhappy.";
                problem.Tags = new string[] { "NEGLECT", "ABANDONMENT" };

                problem.LearnMoreAdditional = "http://learn.example/learn-more/#DOMESTIC_ABUSE";
                problem.Setup();

                break;

            ///////////////////////////////////////////////////////////////////////////////
            case ProblemType.BULLIED_GENERIC:
                // Two positive steps, social centre then school, under SEQUENCE. BULLIED_NEGLECT
                // reuses the same positive and negative atoms with different texts.
                problem = new Problem(ProblemType.BULLIED_GENERIC, SolutionType.SEQUENCE);
                problem.Title = "Bullied";
                problem.DescriptionGravity0 = 
                    "A boy often swears at you in school.";
                problem.DescriptionGravity1 = 
                    "The boy that insults you in school is now threatening you also.";
                problem.DescriptionGravity2 = 
                    "You are being bullied in school every day.";
                problem.DescriptionGravity3 = 
                    "The bully has already hurt you badly.";

                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.SOCIAL_CENTER, "Great. You find people that listen to you."),
                    new ProblemAtom(TownMap.Location.SCHOOL, "Now you know what to say, you get support.")

                };
                problem.Hint = "Look around some people are always there to help.";
                problem.NegativeSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(NPC.NPCName.BULLY, "You brought a pocket knife to protect yourself from being bullied.")
                };
                problem.PositiveMorale = "Getting support works.";
                problem.NegativeMorale = "Violence will bring more violence.";
                problem.Tags = new string[] { "BULLYING", "VIOLENCE" };

                problem.LearnMoreAdditional = "http://learn.example/learn-more/#PHYSICAL_ABUSE";
                problem.Setup();
                
                break;

            ///////////////////////////////////////////////////////////////////////////////
            case ProblemType.GUY_FROM_SOCIAL:
                // The negative side mixes a place atom (USE_SMARTPHONE) with a character atom
                // (BOYFRIEND). BOYFRIEND is also a negative atom in HOME_OF_UNKOWN_GUY.
                problem = new Problem(ProblemType.GUY_FROM_SOCIAL, SolutionType.SEQUENCE);

                problem.Title = "Someone from Facebook";
                problem.DescriptionGravity0 = "You start flirting online with someone you don't know.";
                problem.DescriptionGravity1 = "This someone asks you naughty pictures";
                problem.DescriptionGravity2 = "This someone asks to meet somewhere.";
                problem.DescriptionGravity3 = "This someone asks to meet at his place.";

                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.SOCIAL_CENTER, "Great. Now you know what to do."),
                    new ProblemAtom(TownMap.Location.SOCIAL_NETWORK_ACTIVITY, "You go online and remove any connection with this creepy.")
                };
                problem.Hint = "Get help and do the right thing - with social networks.";
                problem.NegativeSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.USE_SMARTPHONE, "You network with the someone again and fix to meet in real life."),
                    new ProblemAtom(NPC.NPCName.BOYFRIEND, "Disaster: you meet and it doesn't end well.")
                };
                problem.PositiveMorale = "Always be careful when your asked to meet with someone from social media.";
                problem.NegativeMorale = "There are dangerous people on social networks.";
                problem.Tags = new string[] { "SOCIALCREEPY" };

                problem.LearnMoreAdditional = "http://learn.example/learn-more/#PSYCHOLOGICAL_ABUSE";
                problem.Setup();
                
                break;
            ///////////
            case ProblemType.BEATEN_AT_HOME:
                // USE_SMARTPHONE is a positive step here but a negative one in GUY_FROM_SOCIAL.
                // The single negative atom names UNCLE, the only use of that character in the
                // catalogue.
                problem = new Problem(ProblemType.BEATEN_AT_HOME, SolutionType.SEQUENCE);

                problem.Title = "Home violence";
                problem.DescriptionGravity0 = "You were once beaten at home.";
                problem.DescriptionGravity1 = "You have repeatedly been beaten at home.";
                problem.DescriptionGravity2 = "You are always beaten at home.";
                problem.DescriptionGravity3 = "You are severely beaten at home.";

                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.USE_SMARTPHONE, "Great, you found out someone can help."),
                    new ProblemAtom(TownMap.Location.SOCIAL_CENTER, "Another great step: went out to get help!")
                };
                problem.Hint = "Call for help!";
                problem.NegativeSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(NPC.NPCName.UNCLE, "You brought a pocket knife to protect yourself being harmed.")
                };
                problem.PositiveMorale = "The key to end violence is getting some help and support and it needed to go to a place of safety.";
                problem.NegativeMorale = "Violence will bring more violence.";
                problem.Tags = new string[] { "HOMEVIOLENCE" };

                problem.LearnMoreAdditional = "http://learn.example/learn-more/#PHYSICAL_ABUSE";
                problem.Setup();
                
                break;
            ///////////
            case ProblemType.SEXUALLY_MOLESTED_AT_HOME:
                problem = new Problem(ProblemType.SEXUALLY_MOLESTED_AT_HOME, SolutionType.SEQUENCE);

                problem.Title = "Sexual abuse at home";
                problem.DescriptionGravity0 = "Your uncle makes 'strange' remarks about your body.";
                problem.DescriptionGravity1 = "Your uncle touches you at home.";
                problem.DescriptionGravity2 = "Your uncle forces you to undress at home whilst your parents are out.";
                problem.DescriptionGravity3 = "Your uncle is sexually abusing you at home.";

                // The second atom uses the three-argument constructor. It is the only atom in the
                // catalogue that names both a place and a character, so Setup adds POLICE and
                // POLICEMAN together.
                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.SOCIAL_CENTER, "You did the right thing. This is serious, you need to contact the police"),
                    new ProblemAtom(TownMap.Location.POLICE, NPC.NPCName.POLICEMAN, "\"You were wise to contact us. We will protect you.\". Your uncle is under police investigation.")
                };
                problem.Hint = "Serious problems need experts to be solved...";
                problem.NegativeSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(NPC.NPCName.DRUG_DEALER, "You get high and forget your problems.")
                };
                problem.PositiveMorale = "Sometime you have to reach beyond friends and family. Your uncle will be dealt with under law";
                problem.NegativeMorale = "Ignoring problems makes them worse. You dont tell anyone and the abuse continues.";
                problem.Tags = new string[] { "HOMEVIOLENCE", "SEXUALHARASSMENT" };
                
                problem.LearnMoreAdditional = "http://learn.example/learn-more/#SEXUAL_ABUSE";
                problem.Setup();
                
                break;
            ///////////
            case ProblemType.NOSTUDY_AT_HOME:
                // CINDYS_HOUSE is a positive step here but a negative one in PROHIBITED_FRIENDS
                // and FAMILY_BREAK_UP_AND_ABUSE, so one place can sit on both sides across
                // problems.
                problem = new Problem(ProblemType.NOSTUDY_AT_HOME, SolutionType.SEQUENCE);

                problem.Title = "Can't study at home";
                problem.DescriptionGravity0 = "You cannot study at home, there is a mess.";
                problem.DescriptionGravity1 = "Your parents get high at home. Impossible to study.";
                problem.DescriptionGravity2 = "Your parents are renting your room, you sleep on the couch. Can't study.";
                problem.Hint = "Get some help, speak to an trusting adult, seeks support and help.";
                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.CINDYS_HOUSE, "At her place you find peace and can study."),
                    new ProblemAtom(TownMap.Location.SCHOOL, "Schools are not just for lessons: also safe places for study.")
                };
                problem.NegativeSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(NPC.NPCName.DRUG_DEALER, "You skip school and  get high with friends.")
                };
                problem.PositiveMorale = "There is a world beyond your home";
                problem.NegativeMorale = "A life of shortcuts makes you very unhappy";
                problem.LearnMoreAdditional = "http://learn.example/learn-more/#DOMESTIC_ABUSE";
                problem.Tags = new string[]{"HOMENEGLECT"};
                problem.Setup();
                
                break;
            ///////////
            case ProblemType.PROHIBITED_FRIENDS:
                // Uses ANYONE, like HUNGRY. Both positive atoms carry the same feedback text.
                problem = new Problem(ProblemType.PROHIBITED_FRIENDS, SolutionType.ANYONE);

                problem.Title = "Friends banned";
                problem.DescriptionGravity0 = "Family is angry. You cannot call anyone that could be your boyfriend or girlfriend.";
                problem.DescriptionGravity1 = "You are banned from using your phone anymore.";
                problem.DescriptionGravity2 = "You cannot meet your best friend anymore.";
                problem.DescriptionGravity3 = "You cannot go out after school.";

                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.SCHOOL_YARD, "Great: you found another positive way to make friends."),
                    new ProblemAtom(TownMap.Location.SPORT_YARD, "Great: you found another positive way to make friends.")
                };
                problem.Hint = "Find activities that your family approves.";
                // Friends appear both as houses and as characters. Setup therefore collects
                // TOMS_HOUSE, CINDYS_HOUSE and PUB as locations, and CINDY, TOM and DRUG_DEALER as
                // NPCs, next to the NONE entries.
                problem.NegativeSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.TOMS_HOUSE, "You visited your friend Tom. Your parents have seen you doing what they told you not to do. Your family is very angry now :-("),
                    new ProblemAtom(TownMap.Location.CINDYS_HOUSE, "You visited your friend Cindy. Your parents have seen you doing what they told you not to do. Your family is very angry now :-("),
                    new ProblemAtom(NPC.NPCName.CINDY, "You met your friend Cindy. Your parents have seen you doing what they told you not to do. Your family is very angry now :-("),
                    new ProblemAtom(NPC.NPCName.TOM, "You met your friend Tom. Your parents have seen you doing what they told you not to do. Your family is very angry now :-("),
                    new ProblemAtom(NPC.NPCName.DRUG_DEALER, "You met the drug dealer. Your parents have seen you doing what they told you not to do. Your family is very angry now :-("),
                    new ProblemAtom(TownMap.Location.PUB, "You went to the pub. Your parents have seen you doing what they told you not to do. Your family is very angry now :-(")
                };
                problem.PositiveMorale = "You can always work around problems if you try hard.";
                problem.NegativeMorale = "Simply not following the rules does not work...";
                problem.LearnMoreAdditional = "http://learn.example/learn-more/#PSYCHOLOGICAL_ABUSE";
                problem.Tags = new string[] { "HOMENEGLECT" };
                problem.Setup();
                
                break;
            // Three positive steps under SEQUENCE: school, social centre, police. The negative
            // side repeats the first four friend atoms of PROHIBITED_FRIENDS with different
            // feedback.
            case ProblemType.FAMILY_BREAK_UP_AND_ABUSE:
                    problem = new Problem(ProblemType.FAMILY_BREAK_UP_AND_ABUSE, SolutionType.SEQUENCE);

                    problem.Title = "Family break up";
                    problem.DescriptionGravity0 = 
                    "Your family endured a breakdown due to the marriage, with father becoming dependent on alcohol and drugs as a result of the unpleasant experiences faced during the marriage break up. Somber athmosphere at home.";
                    problem.DescriptionGravity1 = 
                    "Father tells you that mother made him do this, because of her behaviour towards him.";
                    problem.DescriptionGravity2 = 
                    "You witness abuse to your mother. You try to intervene between the parents and get hurt in the process.";
                    problem.DescriptionGravity3 = 
                    "Mother has left home. Father hits you when he is drunk.";
                    problem.Hint = "Complex problems require methodical search for help.";
                    problem.PositiveSolutionAtoms = new ProblemAtom[]
                    {
                        new ProblemAtom(TownMap.Location.SCHOOL, "You did a first step: told your teacher about problems at home."),
                        new ProblemAtom(TownMap.Location.SOCIAL_CENTER, "Second step: advised by your teacher, you talked to social services."),
                        new ProblemAtom(TownMap.Location.POLICE, "The problem is serious, coordinated efforts will help finf the best solution for you.")
                        
                    };

                    problem.NegativeSolutionAtoms = new ProblemAtom[]
                    {
                        new ProblemAtom(TownMap.Location.TOMS_HOUSE, "You visited your friend Tom. He just tells you that these things happen and there is nothing you can do about it :-("),
                        new ProblemAtom(TownMap.Location.CINDYS_HOUSE, "You visited your friend Cindy. She just tells you that these things happen and there is nothing you can do about it :-("),
                        new ProblemAtom(NPC.NPCName.CINDY, "You met your friend Cindy. She just tells you that these things happen and there is nothing you can do about it :-("),
                        new ProblemAtom(NPC.NPCName.TOM, "You met your friend Tom. He just tells you that these things happen and there is nothing you can do about it :-(")
                    };
                    problem.PositiveMorale = "Your determination prevented problems from getting worse and worse.";
                    problem.NegativeMorale = "Your friends are not the only help you can get.";
                    problem.Tags = new string[]{"HOMENEGLECT","SEPARATION"};
                    problem.LearnMoreAdditional = "http://learn.example/learn-more/#DOMESTIC_ABUSE";
                    problem.Setup();
                    
                    break;
            // Same atoms, hint and negative morale as BULLIED_GENERIC; only the title is shared,
            // while the description tiers and positive morale differ.
            case ProblemType.BULLIED_NEGLECT:
                problem = new Problem(ProblemType.BULLIED_NEGLECT, SolutionType.SEQUENCE);
                problem.Title = "Bullied";
                problem.DescriptionGravity0 = 
                    "You have dyslexia, you have four brothers and sisters and little clothing change.\nThe children in your classroom often insult you because you are untidy and because you do not like reading out loud or talking in classroom discussions.";
                problem.DescriptionGravity1 = 
                    "A group of young boys are always now threatening you in and outside the classroom and callling you stupid.";
                problem.DescriptionGravity2 = 
                    "You are being bullied in school every day.";
                problem.DescriptionGravity3 = 
                    "The boys hurt you badly last time they met you.";

                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.SOCIAL_CENTER, "Great. You find people that listen to you."),
                    new ProblemAtom(TownMap.Location.SCHOOL, "Now you know what to say, you get support.")
                };
                problem.Hint = "Look around some people are always there to help.";

  
                problem.NegativeSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(NPC.NPCName.BULLY, "You brought a pocket knife to protect yourself from being bullied.")
                };
                problem.PositiveMorale = "Getting support works. A couple of other young people have started to stand up for you, when they see you are upset and want to help.";
                problem.NegativeMorale = "Violence will bring more violence.";
                problem.Tags = new string[] { "BULLYING", "VIOLENCE" };

                problem.LearnMoreAdditional = "http://learn.example/learn-more/#PHYSICAL_ABUSE";
                problem.Setup();
                
                break;
            ///////////////////////////////////////////////////////////////////////////////
            case ProblemType.HOME_OF_UNKOWN_GUY:
                // Shares its title with GUY_FROM_SOCIAL, so the two differ only in type, texts and
                // atoms. HOME appears as a positive step only here.
                problem = new Problem(ProblemType.HOME_OF_UNKOWN_GUY, SolutionType.SEQUENCE);

                problem.Title = "Someone from Facebook";
                problem.DescriptionGravity0 = "You first meet this guy who contacted you on Facebook. Seems cool.";
                problem.DescriptionGravity1 = "You smoke a cigarette together.";
                problem.DescriptionGravity2 = "You start drinking together.";
                problem.DescriptionGravity3 = "This someone asks to go to his place.";

                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.HOME, "You tell your parents that someone has asked to see you and not to tell anyone."),
                    new ProblemAtom(TownMap.Location.SOCIAL_NETWORK_ACTIVITY, "You go online and delete all your communication with the stranger.")
                };
                problem.Hint = "Get help and do the right thing - with social networks.";
                problem.NegativeSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.COOL_GUY, "Disaster: you meet the guy at his house, it doesn't end well."),
                    new ProblemAtom(NPC.NPCName.BOYFRIEND, "Disaster: you meet the guy, go to his house, it doesn't end well.")
                };
                problem.PositiveMorale = "Don't trust social networks for real meetings.";
                problem.NegativeMorale = "There are dangerous people on social networks.";
                problem.Tags = new string[] { "SOCIALCREEPY" };
                problem.LearnMoreAdditional = "http://learn.example/learn-more/#PSYCHOLOGICAL_ABUSE";
                problem.Setup();
                
                break;
            ///////////////////////////////////////////////////////////////////////////////////////
            case ProblemType.SPORT_WITH_FRIENDS:
                // This case, SOCIAL_AS_POSITIVE and SCHOOL_AS_SUPPORT set neither
                // NegativeSolutionAtoms nor NegativeMorale. Setup requires neither, so these three
                // carry only a positive path, each with three steps.
                problem = new Problem(ProblemType.SPORT_WITH_FRIENDS, SolutionType.SEQUENCE);
                problem.Title = "You don't have any friends.";
                problem.DescriptionGravity0 = 
                    "You are new in town and it seems hard to make friends.";
                problem.DescriptionGravity1 = 
                    "You try and try but nobody is nice with you.";
                problem.DescriptionGravity2 = 
                    "You feel so lonely - no one you can chat with on your phone.";
                problem.DescriptionGravity3 = 
                    "You don't have any friends on social networks.";
                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.SPORT_YARD, "You begin to play football in the sport yard; you are getting good. Maybe also at school?"),
                    new ProblemAtom(TownMap.Location.SCHOOL_YARD, "Your school mates see how good you are at football. You make new friends."),
                    new ProblemAtom(TownMap.Location.SOCIAL_NETWORK_ACTIVITY, "Your sport friends accept your friendship on social networks.")
                };
                problem.Hint = "Sports?";
                problem.PositiveMorale = "Doing sports helps making friends of all kinds.";
                problem.Tags = new string[] { "SPORT" };

                problem.LearnMoreAdditional = "http://learn.example/learn-more/";
                problem.Setup();
                
                break;
            // Uses the same three places as SPORT_WITH_FRIENDS, but the sequence starts from
            // SOCIAL_NETWORK_ACTIVITY instead of ending there.
            case ProblemType.SOCIAL_AS_POSITIVE:
                problem = new Problem(ProblemType.SOCIAL_AS_POSITIVE, SolutionType.SEQUENCE);
                problem.Title = "No friends at school";
                problem.DescriptionGravity0 = 
                    "You are new in town and you don't know anyone at school.";
                problem.DescriptionGravity1 = 
                    "You think people in school seem to avoid you.";
                problem.DescriptionGravity2 = 
                    "You are feeling so lonely you don't answer the teacher's questions.";
                problem.DescriptionGravity3 = 
                    "You stop going to school.";
                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.SOCIAL_NETWORK_ACTIVITY, "You start a chat with your classmates on social networks."),
                    new ProblemAtom(TownMap.Location.SCHOOL_YARD, "Your classmates at break time see how good you are on mobile tech."),
                    new ProblemAtom(TownMap.Location.SCHOOL, "You have several friends in class. Your grades improve.")
                };
                problem.Hint = "Start from a positive usage of social networks?";
                problem.PositiveMorale = "Also social networks if used correctly can help break isolation.";
                problem.Tags = new string[] {"POSITIVE_SOCIAL"};

                problem.LearnMoreAdditional = "http://learn.example/learn-more/";
                problem.Setup();
                
                break;
            // The third positive step names TOMS_HOUSE, which is a negative atom in
            // PROHIBITED_FRIENDS and FAMILY_BREAK_UP_AND_ABUSE.
            case ProblemType.SCHOOL_AS_SUPPORT:
                problem = new Problem(ProblemType.SCHOOL_AS_SUPPORT, SolutionType.SEQUENCE);
                problem.Title = "Problems at school";
                problem.DescriptionGravity0 = 
                    "I have a problem at school. I didn't tell my teacher, I'm scared.";
                problem.DescriptionGravity1 = 
                    "My teacher keeps asking what is the problem.";
                problem.DescriptionGravity2 = 
                    "I don't answer my teachers any more.";
                problem.DescriptionGravity3 = 
                    "I'm not going to school any more.";
                    
                problem.PositiveSolutionAtoms = new ProblemAtom[]
                {
                    new ProblemAtom(TownMap.Location.SCHOOL, "I finally told my teachers the truth and now I have help."),
                    new ProblemAtom(TownMap.Location.SCHOOL_YARD, "I regained the trust of my schoolmates."),
                    new ProblemAtom(TownMap.Location.TOMS_HOUSE, "I have Tom as a friend, we study together.")
                };
                problem.Hint = "Trust the teachers?";
                problem.PositiveMorale = "Teachers in school can help in dealing with relational problems too.";
                problem.Tags = new string[] { "SCHOOL_TUTORING" };

                problem.LearnMoreAdditional = "http://learn.example/learn-more/";
                problem.Setup();
                
                break;

            //////////////////////
            default:
                // The message joins the enum name, for example "NONE not found".
                throw new System.Exception(type + " not found");
        }

        // Set after the switch so every case shares it, and any problem returned from here starts
        // in this state.
        problem.State = ProblemState.BEING_INTRODUCED;

        return problem;
    }

    /// <summary>
    /// Checks that the story is complete and collects the involved locations and characters
    /// </summary>
    private void Setup()
    {
        // Unity's Debug.Log only writes a message and construction carries on, so an incomplete
        // problem is still returned. NegativeMorale and NegativeSolutionAtoms are not checked.
        if (String.IsNullOrEmpty(Title) || 
            String.IsNullOrEmpty(DescriptionGravity0) || 
            String.IsNullOrEmpty(DescriptionGravity1) || 
            String.IsNullOrEmpty(DescriptionGravity2) || 
            String.IsNullOrEmpty(DescriptionGravity3) || 
            String.IsNullOrEmpty(PositiveMorale) || 
            String.IsNullOrEmpty(Hint) ||
            PositiveSolutionAtoms == null || 
            Tags == null)
        {
            Debug.Log("story incomplete: " + Title);
        }

        // Kept even though the check above covers a null array, because that check only logs and
        // execution continues.
        if (PositiveSolutionAtoms != null)
        {
            foreach (ProblemAtom atom in PositiveSolutionAtoms)
            {
                // Every atom has both fields set, with NONE for the one its constructor left out,
                // so NONE enters these lists whenever a place-only or character-only atom exists.
                // For BULLIED_GENERIC this gives InvolvedLocations SOCIAL_CENTER, SCHOOL, NONE and
                // InvolvedNPCs NONE, BULLY.
                if (!InvolvedNPCs.Contains(atom.CharacterToVisit))
                {
                    InvolvedNPCs.Add(atom.CharacterToVisit);
                }

                if (!InvolvedLocations.Contains(atom.PlaceToVisit))
                {
                    InvolvedLocations.Add(atom.PlaceToVisit);
                }
            }
        }

        // Negative atoms are optional. The same Contains check appends only new values, so a value
        // already seen on the positive side keeps its earlier position, and a second Setup call
        // adds nothing.
        if (NegativeSolutionAtoms != null)
        {
            foreach (ProblemAtom atom in NegativeSolutionAtoms)
            {
                if (!InvolvedNPCs.Contains(atom.CharacterToVisit))
                {
                    InvolvedNPCs.Add(atom.CharacterToVisit);
                }

                if (!InvolvedLocations.Contains(atom.PlaceToVisit))
                {
                    InvolvedLocations.Add(atom.PlaceToVisit);
                }
            }
        }
    }

    /// <summary>
    /// Each call applies the deltas again, so calling it twice for the same solved problem doubles
    /// the effect. It changes nothing while State is BEING_INTRODUCED or OPEN.
    /// </summary>
    public void InfluenceStateOfMind()
    {
        if (State == ProblemState.SOLVED_POSITIVELY)
        {
            // Positive outcomes clamp only at the top. Family 8 plus 1 gives 9, and Family 9 stays
            // at Min(10, 9) = 9.
            GameSession.I.Family  = Mathf.Min(GameSession.I.Family  + FamilyPosDelta,  9);
            GameSession.I.MySelf  = Mathf.Min(GameSession.I.MySelf  + MySelfPosDelta,  9);
            GameSession.I.Friends = Mathf.Min(GameSession.I.Friends + FriendsPosDelta, 9);
            GameSession.I.School  = Mathf.Min(GameSession.I.School  + SchoolPosDelta,  9);
        }
        else if (State == ProblemState.SOLVED_NEGATIVELY)
        {
            // Negative outcomes clamp only at the bottom. School 1 minus 1 gives 0, and School 0
            // stays at Max(-1, 0) = 0.
            GameSession.I.Family  = Mathf.Max(GameSession.I.Family  + FamilyNegDelta,  0);
            GameSession.I.MySelf  = Mathf.Max(GameSession.I.MySelf  + MySelfNegDelta,  0);
            GameSession.I.Friends = Mathf.Max(GameSession.I.Friends + FriendsNegDelta, 0);
            GameSession.I.School  = Mathf.Max(GameSession.I.School  + SchoolNegDelta,  0);
        }
    }

    /// <summary>
    /// Retrieves the description of the Problem text given its GravityField
    /// </summary>
    public string GetDescription()
    {
        // Tier 0 is the result for gravity below 1 and is returned without any TT.Ex check.
        string description = DescriptionGravity0;
        // The three checks run in order and each can overwrite the one before, so the highest tier
        // that both gravity reaches and TT.Ex accepts wins. Gravity 5 yields tier 3. With gravity
        // 2 and a tier-2 text that fails TT.Ex, the tier-1 result stays.
        if ((int)Gravity >= 1 
            && TT.Ex(DescriptionGravity1))
        {
            description = DescriptionGravity1;
        }
        if ((int)Gravity >= 2 
            && TT.Ex(DescriptionGravity2))
        {
            description = DescriptionGravity2;
        }
        if ((int)Gravity >= 3 
            && TT.Ex(DescriptionGravity3))
        {
            description = DescriptionGravity3;
        }
        return description;
    }
}
