/*
 * Checks missions mode from play to saved progress. Each case builds the level through
 * ShopTests.Build with MissionsMode set to 1, or unset for free play. It then drives input, taps
 * and simulated time, and reads the mission manager's labels, the Mission objects and the saved
 * PlayerPrefs. Progress comes either from play, by walking and tapping Eat, or straight from the
 * static Mission.Progress, which returns whether the progress counted.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class MissionTests {
    [Fact]
    public void EatingCompletesTheFirstTaskAndTheTaskNameFades() {
        Level level = ShopTests.Build(("MissionsMode", 1));
        UnityEngine.UI.Text shown = level.missionManager.missionName;
        Assert.Equal("Eat", shown.text);
        // Walks forward for one second before eating, then sets the axis back to 0 so the wolf
        // stops.
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        Engine.Run(1);
        CrossPlatformInputManager.SetAxis("Vertical", 0);

        Assert.True(level.Tap("Eat"));
        Engine.Run(2.5f);

        Assert.Equal("Kill a deer", shown.text);
        Assert.Equal("Kill a deer", level.missionManager.pauseMissionName.text);
        // Finishing the Eat task leaves 70 money from none and moves the mission's saved progress
        // to task 1.
        Assert.Equal(70, PlayerPrefs.GetInt("money"));
        Assert.Equal(1, PlayerPrefs.GetInt("Mission_Mission1_progress"));
        // The next task's name is fully shown 2.5 s after eating and fully faded 4.1 s after that.
        Assert.Equal(1, shown.color.a);
        Engine.Run(4.1f);
        Assert.Equal(0, shown.color.a);
    }

    [Fact]
    public void GrowMovesToTheNextMissionWhoseGeneratedTaskGrowsWithTheRootOfTheDifficulty() {
        // Seeds Unity's random generator so the generated task's neededProgress is repeatable.
        Random.InitState(1);
        Level level = ShopTests.Build(("MissionsMode", 1), ("money", 1000), ("difficulty", 16));
        Mission first = level.missionManager.allMission[0], second = level.missionManager.allMission[1];
        // Setting currentTask to 9 and calling NextTask moves to the tenth task, Grow up.
        first.currentTask = 9;
        first.NextTask();
        Assert.Equal("Grow up", level.missionManager.missionName.text);
        Assert.True(level.Tap("Rise"));
        Engine.Step(0.02f);

        Assert.True(level.Tap("BuyRise"));
        Engine.Step(0.02f);

        Assert.False(first.gameObject.activeSelf);
        // Buying the stage costs all 1000, so the 50 left is what finishing the first mission
        // paid.
        Assert.Equal(50, PlayerPrefs.GetInt("money"));
        Assert.Equal("Kill a lynx", level.missionManager.missionName.text);
        Task generated = second.tasks[1];
        Assert.Equal(2, second.tasks.Count);
        // With difficulty 16 the generated task gets difficulty 4, the square root, and a
        // neededProgress between 1 and 3.
        Assert.Equal(4, generated.difficulty);
        Assert.InRange(generated.neededProgress, 1, 3);
    }

    [Fact]
    public void RunningPastTheLastTaskStartsTheMissionOfTheStageOver() {
        Level level = ShopTests.Build(("MissionsMode", 1));
        Mission mission = level.missionManager.allMission[0];
        // Keeps only the first task, so finishing it runs past the end of the task list.
        mission.tasks.RemoveRange(1, mission.tasks.Count - 1);

        Assert.True(Mission.Progress(TaskType.Eat, 1));

        // Past the last task the mission starts over: task 0, saved progress 0, the 50 reward paid
        // and Eat shown again.
        Assert.Equal(0, mission.currentTask);
        Assert.Equal(0, PlayerPrefs.GetInt("Mission_Mission1_progress"));
        Assert.Equal(50, PlayerPrefs.GetInt("money"));
        Assert.Equal("Eat", level.missionManager.missionName.text);
    }

    [Fact]
    public void RestartAndResetStartTheMissionOver() {
        Level level = ShopTests.Build(("MissionsMode", 1));
        Mission mission = level.missionManager.allMission[0];
        Mission.Progress(TaskType.Eat, 1);

        // Restart clears the saved progress but keeps the in-memory task at 1; only Reset moves it
        // back to 0 and shows Eat again.
        level.missionManager.Restart();
        Assert.Equal(0, PlayerPrefs.GetInt("Mission_Mission1_progress"));
        Assert.Equal(1, mission.currentTask);
        level.missionManager.Reset();

        Assert.Equal(0, mission.currentTask);
        Assert.Equal("Eat", level.missionManager.missionName.text);
    }

    [Fact]
    public void FreePlayCountsNoProgress() {
        Level level = ShopTests.Build();

        // Without MissionsMode, Progress returns false and changes no task and no money.
        Assert.False(Mission.Progress(TaskType.Eat, 1));

        Assert.Equal("Free play", level.missionManager.pauseMissionName.text);
        Assert.Equal("", level.missionManager.missionName.text);
        Assert.Equal(0, level.missionManager.allMission[0].currentTask);
        Assert.Equal(0, PlayerPrefs.GetInt("money"));
    }
}
