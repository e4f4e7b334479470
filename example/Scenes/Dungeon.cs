/*
 * The dungeon game's two stages. The music and scene controllers come from MainMenu and persist.
 * Game (stage 1) lies on Pathfinding's grid, x -10..10 and y -6..6 in nodes of 1: walls sit on node
 * edges and the moving boxes are smaller than a node. The player starts on the left; a wall stands
 * between it and the two enemies on the right, and a barrier fills the passage below the wall.
 */
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // 1 Game: stage 1, which starts paused under the name board.
    public static void Game()
    {
        // A box collider, solid or a trigger.
        BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false) =>
            Add<BoxCollider2D>(go, ("size", new Vector2(w, h)), ("isTrigger", trigger));
        // A top-down body: no gravity, no turning.
        Rigidbody2D Body(GameObject go) =>
            Add<Rigidbody2D>(go, ("gravityScale", 0f), ("constraints", RigidbodyConstraints2D.FreezeRotation));
        void Wall(string name, float x, float y, float w, float h) => Box(Obj(name, x, y, tag: "Wall", layer: "Wall"), w, h);
        Image Picture(string name, Transform parent, Sprite sprite) => Add<Image>(Obj(name, parent: parent), ("sprite", sprite));
        TextMeshProUGUI Tmp(string name, Transform parent) => Add<TextMeshProUGUI>(Obj(name, parent: parent));
        LayerMask wallMask = LayerMask.GetMask("Wall");

        MainCamera();
        CinemachineStateDrivenCamera mainCamera = Add<CinemachineStateDrivenCamera>(Obj("CM Main"));
        CinemachineVirtualCamera portalCamera = Add<CinemachineVirtualCamera>(Obj("CM Portal", -5.5f, -2.5f));

        Wall("Wall", 0.5f, 0f, 1f, 6f);
        Box(Obj("Barrier", 0.5f, -4.5f, tag: "Barrier"), 1f, 3f, true);
        Wall("SkeletonWallRight", -4.5f, -4.5f, 1f, 1f);
        Wall("SkeletonWallLeft", -4.5f, 4.5f, 1f, 1f);

        GameObject pathfinder = Obj("PathRequestManager");
        Add<PathRequestManager>(pathfinder);
        Add<Pathfinding>(pathfinder, ("gridWorldSize", new Vector2(20f, 12f)), ("nodeSize", 1f), ("unwalkableMask", wallMask));

        // HealthManager comes first, so its Start hides the game-over screen before anything on
        // that screen starts; GameOverManager sets itself up in Awake.
        GameObject health = Obj("HealthManager");
        GameObject gameOver = Obj("GameOver");
        Add<GameOverManager>(gameOver,
            ("restartButton", Button("Restart", gameOver.transform)),
            ("mainMenuButton", Button("MainMenu", gameOver.transform)),
            ("gameOverCanvasGroup", Add<CanvasGroup>(gameOver)),
            ("gameOverSound", Clip("game over", 2f)));

        Sprite fullHeart = Art("full heart");
        Add<HealthManager>(health, ("gameOverUI", gameOver), ("fullHeart", fullHeart), ("emptyHeart", Art("empty heart")),
            ("hearts", new[] { Picture("Heart1", health.transform, fullHeart), Picture("Heart2", health.transform, fullHeart), Picture("Heart3", health.transform, fullHeart) }));

        GameObject board = Obj("NoticeBoard");
        Add<Image>(board, ("sprite", Art("board")));
        Add<NoticeBoardSystem>(Obj("NoticeBoardSystem"),
            ("noticeBoard", board),
            ("playerNameInput", Add<TMP_InputField>(Obj("NameInput", parent: board.transform))),
            ("continueButton", Button("Continue", board.transform)),
            ("gameInstructions", Tmp("Instructions", board.transform)),
            ("playerNameDisplay", Tmp("PlayerName", null)));

        GameObject starUI = Obj("StarUIManager");
        Sprite starOutline = Art("star outline"), starFill = Art("star fill");
        StarUIManager stars = Add<StarUIManager>(starUI,
            ("starOutlines", new[] { Picture("StarOutline1", starUI.transform, starOutline), Picture("StarOutline2", starUI.transform, starOutline), Picture("StarOutline3", starUI.transform, starOutline) }),
            ("starFills", new[] { Picture("StarFill1", starUI.transform, starFill), Picture("StarFill2", starUI.transform, starFill), Picture("StarFill3", starUI.transform, starFill) }));

        // The portal is shown by PortalController once every star is collected.
        GameObject portal = Obj("Portal", -5.5f, -2.5f);
        Add<SpriteRenderer>(portal, ("sprite", Art("portal")));
        Box(portal, 1f, 1f, true);
        Animator portalAnimator = Add<Animator>(portal);
        Add<FinishPoint>(portal);
        PortalController portalController = Add<PortalController>(Obj("PortalController"),
            ("portalObject", portal), ("portalAnimator", portalAnimator),
            ("mainCamera", mainCamera), ("portalCamera", portalCamera), ("enemyLayer", (LayerMask)LayerMask.GetMask("Enemy")));

        GameObject player = Obj("Player", -5.5f, 0.5f, tag: "Player", layer: "Player");
        Body(player);
        Box(player, 0.8f, 0.8f);
        Add<Animator>(player);
        Add<SpriteRenderer>(player, ("sprite", Art("player")));
        Add<PlayerController>(player, ("deathSound", Clip("player death", 1f)));
        Add<PlayerCollision>(player);
        Add<StarCollector>(player, ("starUIManager", stars), ("starCollectSound", Clip("star", 0.5f)), ("portalController", portalController));
        // The weapon is held on the player's right; its trigger belongs to the player's body.
        GameObject weapon = Obj("Weapon", -4.75f, 0.5f, player.transform);
        Box(weapon, 0.5f, 0.5f, true);
        Add<SpriteRenderer>(weapon, ("sprite", Art("sword")));
        Add<DamageSource>(weapon);
        Add<ActiveWeapon>(weapon);

        foreach (var (name, y) in new[] { ("Enemy1", 2.5f), ("Enemy2", -2.5f) })
        {
            GameObject enemy = Obj(name, 4.5f, y, tag: "Enemy", layer: "Enemy");
            Body(enemy);
            Box(enemy, 0.8f, 0.8f);
            Add<Animator>(enemy);
            Add<SpriteRenderer>(enemy, ("sprite", Art("slime")));
            Add<Knockback>(enemy);
            Add<EnemyHealth>(enemy);
            Add<Unit>(enemy);
        }

        foreach (var (name, x, y) in new[] { ("Star1", -8.5f, 2.5f), ("Star2", -3.5f, -1.5f), ("Star3", -8.5f, -0.5f) })
        {
            GameObject star = Obj(name, x, y, tag: "Star");
            Add<SpriteRenderer>(star, ("sprite", Art("star")));
            Box(star, 0.5f, 0.5f, true);
        }

        // Each skeleton lies dormant with a wall to run into: SkeletonJumpScare runs right,
        // SkeletonLeft runs left.
        GameObject right = Obj("SkeletonRight", -8.5f, -4.5f);
        GameObject left = Obj("SkeletonLeft", -1.5f, 4.5f);
        foreach (GameObject skeleton in new[] { right, left })
        {
            Add<Animator>(skeleton);
            Body(skeleton);
            Box(skeleton, 0.8f, 0.8f);
            Add<SpriteRenderer>(skeleton, ("sprite", Art("skeleton")));
        }
        Add<SkeletonJumpScare>(right, ("jumpscareSound", Clip("jump scare", 2f)), ("wallLayer", wallMask));
        Add<SkeletonLeft>(left, ("jumpscareSound", Clip("jump scare", 2f)), ("wallLayer", wallMask));

        GameObject slash = Obj("Slash", -4.75f, 0.5f);
        Add<ParticleSystem>(slash, ("duration", 0.3f));
        Add<SlashAnim>(slash);
    }

    // 2 Stage2: the simple mover and the way back to the menu.
    public static void Stage2()
    {
        MainCamera();
        GameObject player = Obj("Player", tag: "Player", layer: "Player");
        Add<SpriteRenderer>(player, ("sprite", Art("player")));
        Rigidbody2D rb = Add<Rigidbody2D>(player, ("gravityScale", 0f), ("constraints", RigidbodyConstraints2D.FreezeRotation));
        Add<BoxCollider2D>(player, ("size", new Vector2(0.8f, 0.8f)));
        Add<PlayerMovement>(player, ("rb", rb));
        Add<s2Menu>(Obj("s2Menu"), ("returnToMenuButton", Button("Return")));
    }
}
