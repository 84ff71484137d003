/*
 * Drives the election screens end to end, tapping UI paths and checking both the player's ticket
 * count and what the in-process server ranks. AtElection builds each test's start: a registered
 * player in the room, with the Election feature on and the ticket count emptied and then set, so
 * each test knows its exact balance. Pick, Cast and Vote split one ballot into choosing the first
 * listed cat and sending tickets, so a test can stop between them, as the no-ticket case does.
 * Rows reads the result rows as (name, votes, rank icon) tuples for one-line comparison.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The election — votes stored at the server and ranked in the results, a vote without tickets, the result check after the end.</summary>
public class ElectionTests
{
	/// <summary>
	/// Pick reads the cat from this button's parent, so the button must stay directly under the
	/// CatInfoDraw object.
	/// </summary>
	const string c_Cat = "prefSBoxItemDraw(Clone)/catInfoDrawRoot/prefCatInfoDraw(Clone)/button";

	// a new player through the title and the room, the vote opened (as scenario 6 does) with p_nTickets, then the bar's vote button
	static GameRun AtElection(int p_nTickets)
	{
		var run = new GameRun();
		run.NewPlayer("tama", 1);
		run.InRoom();
		NMyInfo my = GameInfo.instance.myInfo;
		my.Feauture_Enable(NMyInfo.eFeauture.Election);
		// Spends whatever tickets registration or a bonus gave, so the balance after the next line
		// is exactly p_nTickets; with 0 the player has none.
		my.VoteN_Use(my.VoteN_Get());
		my.VoteN_Add(p_nTickets);
		run.TapIn("BarButton(Clone)");
		run.TapIn("VoteButton(Clone)");
		return run;
	}

	// the first cat left in the list, to vote for
	static NCat Pick(GameRun run)
	{
		// The list builds after the dialog opens, and Find stays null until its first entry
		// exists.
		run.Until(() => Host.Find(c_Cat) != null, "cat list");
		// The cat is read before the tap, so the returned NCat is the one whose detail is
		// confirmed next.
		NCat cat = Host.Find(c_Cat).transform.parent.GetComponent<CatInfoDraw>().m_NCat;
		run.TapIn(c_Cat);
		run.TapIn("DialogCatDetail(Clone)/okButton");
		return cat;
	}

	// the tickets less p_nLess, voted and confirmed
	static void Cast(GameRun run, int p_nLess)
	{
		// The amount starts at all tickets still owned, and each minus lowers it by one: with 5
		// owned and p_nLess 1, four are cast.
		for (int i = 0; i < p_nLess; i++) run.TapIn("DialogElectionVote(Clone)/minusButton");
		run.TapIn("DialogElectionVote(Clone)/voteButton");
		run.TapIn("DialogM(Clone)/button0");	// yes
	}

	/// <summary>
	/// Pick then Cast, so the cat returned is the one the tickets went to.
	/// </summary>
	static NCat Vote(GameRun run, int p_nLess)
	{
		NCat cat = Pick(run);
		Cast(run, p_nLess);
		return cat;
	}

	/// <summary>
	/// Each row becomes its name, vote count text and rank sprite name, so a whole result table
	/// compares in one Assert.Equal.
	/// </summary>
	static (string, string, string)[] Rows() =>
		Object.FindObjectsOfType<DialogElectionResultItem>().Select(i => (i.nameLabel.text, i.voteNumLabel.text, i.rankingSp.spriteName)).ToArray();

	/// <summary>
	/// The expected name is the cat table's entry for the cat's charID.
	/// </summary>
	static string Name(NCat p_Cat) => def.instance.catTable.tableList[p_Cat.charID].Name;

	[Fact]
	public void Votes_StoredAtTheServer_RankedInTheInterimResult()
	{
		// Five tickets: the first vote casts 4 to one cat, the second the remaining 1 to another,
		// ranking them first and second.
		using var run = AtElection(5);
		run.TapIn("Election1/buttonVote");
		NCat a = Vote(run, 1);
		run.TapIn("DialogElectionVoteConfirm(Clone)/okButton");
		NCat b = Vote(run, 0);
		run.TapIn("DialogElectionVoteConfirm(Clone)/okButton");
		// Both votes together used all five tickets.
		Assert.Equal(0, GameInfo.instance.myInfo.VoteN_Get());
		run.TapIn("DialogElectionSelect(Clone)/closeButton");
		run.TapIn("Election1/buttonInter");
		// Waits until the server's interim result has drawn both rows.
		run.Until(() => Rows().Length == 2, "interim result");
		Assert.Equal(new[] { (Name(a), "4", def.c_RankIcon[1]), (Name(b), "1", def.c_RankIcon[2]) }, Rows());
		run.TapIn("prefDialogElectionResultItem(Clone)/button");	// the first's top supporters
		// The first cat's supporters list names this player with all four of its votes.
		run.Until(() => run.Shows("prefDialogElectionResultOshimenItem(Clone)/nameLabel: tama"), "top supporters");
		Assert.True(run.Shows("prefDialogElectionResultOshimenItem(Clone)/voteNumLabel: 4"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void NoTickets_OffersTheShop_AndSendsNoVote()
	{
		// With no tickets, picking a cat offers the shop before any vote is sent.
		using var run = AtElection(0);
		run.TapIn("Election1/buttonVote");
		Pick(run);
		run.Until(() => run.Shows(Localization.Get("dialog_election_select_no_ticket")), "no tickets");
		run.TapIn("Dialog(Clone)/button0");	// yes: the item shop
		run.TapIn("DialogShop(Clone)/closeButton");
		// A cast with zero tickets; after the wait no confirmation has opened, so no vote reached
		// the server.
		Cast(run, 0);
		run.Frames(60);
		Assert.Null(Host.Find("DialogElectionVoteConfirm(Clone)"));
		run.TapIn("DialogElectionSelect(Clone)/closeButton");
		run.TapIn("Election1/buttonInter");
		// The title label proves the result dialog has drawn, so the empty row list means no votes
		// rather than a dialog still loading.
		run.Until(() => run.Shows("DialogElectionResult(Clone)/electionTitleLabel: election_1"), "interim result");
		Assert.Empty(Rows());
	}

	[Fact]
	public void AfterTheEnd_TheResultCheckShowsMyCatsRank_ItsOshimenStampLevelsItUp_Once()
	{
		using var run = AtElection(3);
		run.TapIn("Election1/buttonVote");
		NCat cat = Vote(run, 0);
		cat.oshimenTimes = def.c_OshimenLevelUpTimes - 1;	// stamps from earlier elections
		// exp is read before the reward so the final check sees exactly the soul bonus added.
		int exp = cat.exp;
		run.TapIn("DialogElectionVoteConfirm(Clone)/okButton");
		run.TapIn("DialogElectionSelect(Clone)/closeButton");
		run.TapIn("DialogElection(Clone)/closeButton");
		// The server clock is moved eight days past now; the next vote button tap then finds the
		// election ended and opens its result check.
		long now = run.server.Now();
		run.server.Now = () => now + 8 * 86400;	// the election has ended
		run.TapIn("VoteButton(Clone)");
		run.TapIn("DialogElectionVoteResult(Clone)/okButton");
		// Only this player voted, so its cat is first with all 3 tickets.
		Assert.Equal(new[] { (Name(cat), "3", def.c_RankIcon[1]) }, Rows());
		run.Until(() => Host.Find("DialogElectionVoteResultReward(Clone)/okButton") != null, "reward");
		var reward = Object.FindObjectOfType<DialogElectionVoteResultReward>();
		// Both the oshimen stamp part and the evo part of the reward are shown.
		Assert.True(reward.oshimenRoot.gameObject.activeSelf && reward.evoRoot.gameObject.activeSelf);
		run.TapIn("DialogElectionVoteResultReward(Clone)/okButton");
		run.Until(() => Host.Find("DialogCatLevelUp(Clone)/okButton") != null, "the stamp added in the cat detail: the set count levels it up");
		// Lets the level-up dialog finish opening; a plain Tap follows since the wait is already
		// done.
		run.Frames(120);
		run.Tap("DialogCatLevelUp(Clone)/okButton");
		run.TapIn("DialogCatDetail(Clone)/okButton");
		// The level-up resets the stamp count to 0 and adds the soul bonus to exp.
		Assert.Equal((0, exp + def.c_SoulBonusAtOshimenLevelUp), (cat.oshimenTimes, cat.exp));
		run.TapIn("DialogElection(Clone)/closeButton");
		run.TapIn("VoteButton(Clone)");	// accepted: not shown again
		run.Until(() => Host.Find("Election1") != null, "election list");
		Assert.Null(Host.Find("DialogElectionVoteResult(Clone)"));
		// Still 0: the result, once accepted, adds no second stamp.
		Assert.Equal(0, cat.oshimenTimes);
		run.TapIn("Election1/buttonResult");	// the final result: my cat the winner
		run.Until(() => run.Shows("prefDialogElectionResultWinnerItem(Clone)/voteNumLabel: 3"), "final result");
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Vote_CastsNoMoreThanTheTicketsOwned()
	{
		// Two tickets and one plus tap: the amount already starts at both, so the plus cannot
		// raise it to 3.
		using var run = AtElection(2);
		run.TapIn("Election1/buttonVote");
		Pick(run);
		run.TapIn("DialogElectionVote(Clone)/plusButton");	// both tickets are already in the vote
		Cast(run, 0);
		run.TapIn("DialogElectionVoteConfirm(Clone)/okButton");
		// No tickets left, and the one filled vote slot holds 2.
		Assert.Equal((0, 2), (GameInfo.instance.myInfo.VoteN_Get(), Object.FindObjectsOfType<CatVoteDraw>().Single(d => d.data != null).data.vote_num));
	}

	[Fact]
	public void VotesAddedToAVotedCat_KeepTheOtherSlotsOpen()
	{
		// Four tickets: 1 to a cat, then 1 more to it twice through its slot, then the last to a
		// second cat.
		using var run = AtElection(4);
		run.TapIn("Election1/buttonVote");
		Vote(run, 3);
		run.TapIn("DialogElectionVoteConfirm(Clone)/okButton");
		for (int i = 2; i >= 1; i--)	// one more vote to its slot, twice: the three slots stay one cat's
		{
			run.Frames(30);
			// Taps the filled slot's own button, which reopens the vote for that same cat.
			UICamera.Click(Object.FindObjectsOfType<CatVoteDraw>().Single(d => d.data != null).button.gameObject);
			// i minus taps leave one ticket each pass: 3 owned less 2, then 2 owned less 1.
			for (int j = 0; j < i; j++) run.TapIn("DialogElectionVote(Clone)/minusButton");
			run.TapIn("DialogElectionVote(Clone)/voteButton");
			run.TapIn("DialogElectionVoteConfirm(Clone)/okButton");
		}
		Vote(run, 0);	// a second cat in a free slot
		run.TapIn("DialogElectionVoteConfirm(Clone)/okButton");
		Assert.Equal(0, GameInfo.instance.myInfo.VoteN_Get());
		// Two filled slots: the repeated votes to the first cat took no slot of their own.
		Assert.Equal(2, Object.FindObjectsOfType<CatVoteDraw>().Count(d => d.data != null));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
