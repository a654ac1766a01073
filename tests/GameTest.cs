using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets fresh shared state: a new temporary folder for PlayerPrefs and the saved tables,
/// no objects left from another test, and the example's scenes and prefabs registered.
/// </summary>
public abstract class GameTest : IDisposable
{
    static bool registered;
    readonly string folder = Path.Combine(Path.GetTempPath(), "arena-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Application.persistentDataPath = Path.Combine(folder, "persistent");
        Application.streamingAssetsPath = Path.Combine(folder, "streaming");
        Directory.CreateDirectory(Application.streamingAssetsPath);
        Engine.Reset();
        if (!registered)
            Scenes.Register();
        registered = true;
        GameConfig.Instance.LoadTaskConfig();
        GameConfig.Instance.LoadRoleConfig();
        TalkingDataGA.Events.Clear();
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(folder, true);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Commands.Execute(command);
    }

    protected static void Frames(int count) => Commands.Frames(count);

    protected static string Scene => SceneManager.GetActiveScene().name;

    protected static string SavedTask(ETaskType task) =>
        JsonUtility.FromJson<Task>(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Task.txt"))).TaskConfig[(int)task].complete;

    protected static PlayerInfo SavedRole(string roleId) =>
        JsonUtility.FromJson<Role>(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "PlayerConfig.txt"))).PlayerConfig.Single(r => r.Role_id == roleId);

    /// <summary>Launch, Hall, then into "Game 1" as the player does it, and the round started.</summary>
    protected static GameManager EnterRound(bool start = true)
    {
        Commands.Start();
        Run("click PopCrashManager.EnterGame", "frames 4");
        if (start)
            Run("click GameStart.StartGame", "frames 1");
        return GameManager.Instance;
    }

    protected static GameManager Game => GameManager.Instance;
    protected static PlayerController Player => (PlayerController)Game.entities[0];
    protected static NPCController Bot(int index) => (NPCController)Game.entities[index];

    /// <summary>
    /// Takes every other role off the field, so that only these play, each empty-handed and back in
    /// its normal state (a role may have grabbed or thrown in the first frames).
    /// </summary>
    protected static void Only(params Entity[] keep)
    {
        foreach (Entity entity in Game.entities.ToArray())
            if (!keep.Contains(entity))
            {
                Game.entities.Remove(entity);
                entity.gameObject.SetActive(false);
            }
        foreach (Entity entity in keep)
        {
            entity.DropObstacle();
            entity.fsm.ChangeState(entity is PlayerController ? PlayerControlState.Instance : PatrolState.Instance);
        }
    }

    protected static void Place(Component c, float x, float z) =>
        c.transform.position = new Vector3(x, c.transform.position.y, z);

    /// <summary>Moves every star, prop and idle follower out of the way, to far corners.</summary>
    protected static void ClearField()
    {
        foreach (Obstacle obstacle in Game.obstacles)
            Place(obstacle, -28, -28);
        foreach (Star star in Game.stars)
            Place(star, 28, 28);
        foreach (Follower follower in Game.followerGroup.GetComponentsInChildren<Follower>())
            Place(follower, -28, 28);
    }

    protected static Obstacle FreeProp() => Game.obstacles.First(o => o.CanGrab && o.gameObject.activeInHierarchy);

    protected static GameObject Emoji(Entity entity, string kind) =>
        Game.canvas.transform.Cast<Transform>().Single(t => t.name == kind + "(Clone)" && t.GetComponent<PosByWorld>().people == entity.gameObject).gameObject;

    /// <summary>The player grabs a prop and throws it at a bot in range, with force 3.</summary>
    protected static Obstacle ThrowAtRival(PlayerController player, NPCController rival)
    {
        Only(player, rival);
        ClearField();
        Obstacle prop = FreeProp();
        Place(player, 0, 0);
        Place(rival, 20, 20);
        rival.navMeshAgent.speed = 0;
        Frames(1);
        Place(prop, 0, 0);
        Frames(2);
        Assert.True(player.IsGrabObstacle());
        Assert.True(prop.IsGrabbed);
        Assert.Equal(player.transform, prop.transform.parent);
        Assert.Equal(1.5f + prop.extendOffset.y, prop.transform.localPosition.y, 3);

        Place(rival, player.transform.position.x + player.transform.forward.x * 5, player.transform.position.z + player.transform.forward.z * 5);
        Assert.True(FramesUntil(() => prop.IsThrowing, 20));
        Vector3 velocity = prop.GetComponent<Rigidbody>().velocity;
        Assert.Equal(5 * 3f, new Vector3(velocity.x, 0, velocity.z).magnitude, 1);
        Assert.Equal(rival, prop.toEntity);
        return prop;
    }

    protected static bool FramesUntil(Func<bool> done, int most)
    {
        for (int i = 0; i < most; i++)
        {
            if (done())
                return true;
            Frames(1);
        }
        return done();
    }
}
