// The dialogue's rules: a sale scores Perfect / Good / Bad by how the proposal matches and the attempts the
// customer's difficulty leaves; questions run out into the "no more details" reply.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static StoreTests;

public class DialogueTests : GameTest
{
	static void Wants(Customer c, string model)
	{
		typeof(Customer).GetField("_wantedDevice", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, Array.FindIndex(Registry.devices, d => d.modelName == model));
	}

	static (int, int) Result { get { return (Store.scoreUI.score, Store.scoreUI.satisfaction); } }

	[Fact]
	public void ProposalsScoreByMatchAndAttemptsByDifficulty()
	{
		OpenStore();
		Customer[] cs = Customers();
		foreach (Customer c in cs)
			Enqueue(c);
		Wants(cs[0], "Aurora 5");
		Wants(cs[1], "Brio X");
		Wants(cs[2], "Aurora 7");

		// Hard: one question, then "no more details" and no more questions; one proposal, wrong: Bad
		Store.customersManaged = 11;
		Tap(cs[0]);
		Choose("QuestionButton");
		Pick(Question(0));
		Talk(() => Caption.Contains(cs[0].wantedDevice.questionAnswer_Hard[0][0]));
		Choose("QuestionButton");
		Pick(Question(1));
		Talk(() => Dialogue.GetComponent<SentencePool>().customerSorryNoMoreDetails.Any(s => Caption.Contains(s)));
		Choose("ProposalButton");
		Assert.False(Find("QuestionButton").GetComponent<UIButton>().isEnabled);
		Pick("Propose Cobalt Max");
		Talk(() => !Dialogue.IsDialogueOnGoing);
		Assert.Equal((-40, 84), Result);	// -50 and -20 times 0.5 + 0.3 (last proposal, all questions used)
		Assert.Equal(1, ScoreUIManager.moreUnhappyCount);
		Assert.Equal(2, Store.queueLen);

		// Medium: a wrong proposal leaves two more; the right one is Perfect with half the proposal bonus
		Store.customersManaged = 6;
		Tap(cs[1]);
		Choose("ProposalButton");
		Pick("Propose Aurora 5");
		Choose("ProposalButton");
		Pick("Propose Brio X");
		Talk(() => !Dialogue.IsDialogueOnGoing);
		Assert.Equal((-40 + 85, 84 + 9), Result);	// 100 and 10 times 0.5 + 0.2 + 0.15
		Assert.Equal(1, ScoreUIManager.moreHappyCount);

		// Easy: half the features match, Good: two thirds of a perfect score
		Store.customersManaged = 0;
		Tap(cs[2]);
		Choose("ProposalButton");
		Pick("Propose Brio S");
		Talk(() => !Dialogue.IsDialogueOnGoing);
		Assert.Equal((45 + 66, 100), Result);
		Assert.Equal(1, ScoreUIManager.happyCount);
		Assert.True((UserDataSync.syncAgent.achievementsV0 & AchievementsV0.BetterCanBeDone) != 0);
	}
}
