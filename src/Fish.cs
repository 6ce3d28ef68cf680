/*
 * Spawns a fish at a random edge position and moves it along a randomized Catmull-Rom path with a
 * DOTween path tween, then returns it to the GameObjectPool when the tween completes. InitFish
 * picks the start point from moveType and sets startPos and isLeft. GetPath reads both to build
 * its waypoints, so it must run after they are set. Horizontal fish enter from x = -12 or 12,
 * cross to the other side and face along the path. Vertical fish rise from y = -6.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using WellaVio;

public enum FishMoveType
{
    /// <summary>
    /// 水平移动
    /// </summary>
    Horizontal,
    /// <summary>
    /// 垂直移动
    /// </summary>
    Vertical
}

public class Fish : MonoBehaviour {

    public float moveSpeed = 1f;
    public FishMoveType moveType = FishMoveType.Horizontal;
    public Vector3 forward = Vector3.forward;

    private float start_pos_left = -12f;
    private float start_pos_right = 12f;
    private float start_pos_down = -6f;
    private float y_pos_range = 4f;
    private float x_pos_range = 6f;

    bool isLeft = false;
    Vector2 startPos;

    public void InitFish()
    {
        if (moveType == FishMoveType.Horizontal)
        {
            // The integer overload of Random.Range excludes its maximum, so this gives 0 or 1: an
            // even split between the left and right side.
            int left = Random.Range(0, 2);
            isLeft = left == 0;
            if (isLeft)
                startPos = new Vector2(start_pos_left, Random.Range(-y_pos_range, y_pos_range));
            else
                startPos = new Vector2(start_pos_right, Random.Range(-y_pos_range, y_pos_range));
        }
        else if (moveType == FishMoveType.Vertical)
        {
            startPos = new Vector2(Random.Range(-x_pos_range, x_pos_range), start_pos_down);
        }
        // A zero-duration DOScale applies a random uniform scale between 0.5 and 1.1 at once.
        transform.DOScale(Random.Range(0.5f, 1.1f),0f);
        // startPos is in parent-local space, the same space as the DOLocalPath waypoints.
        transform.localPosition = startPos;
        gameObject.SetActive(true);
        // Each spawn jitters moveSpeed by up to 0.2 and leaves moveSpeed itself as set.
        float speed = Random.Range(moveSpeed - 0.2f, moveSpeed + 0.2f);
        Vector3[] path = GetPath().ToArray();
        // SetSpeedBased makes speed units per second rather than a duration, so longer paths
        // take longer.
        var tweener = transform.DOLocalPath(path, speed, PathType.CatmullRom).SetSpeedBased(true).SetEase(Ease.Linear).OnComplete(() =>
        {
            // On completion the object goes back to the pool, so the same instance can get
            // InitFish again on a later spawn.
            MonoSingleton<GameObjectPool>.Instance.CollectObject(this.gameObject);
        });
        // Only horizontal fish turn to look ahead along the path; vertical fish keep their
        // rotation.
        if (moveType == FishMoveType.Horizontal)
            tweener.SetLookAt(0f, forward);
    }

    List<Vector3> GetPath()
    {
        List<Vector3> path = new List<Vector3>();
        Vector2 pos = startPos;
        if (moveType == FishMoveType.Horizontal)
        {
            // Worked example: from x = -12, six steps of +3 reach x = 6, and the final point at x
            // = 12 completes the crossing.
            float moveDir = isLeft ? 3f : -3f;
            for (int i = 0; i < 6; i++)
            {
                // Each waypoint drifts up to 0.8 in y from the previous one.
                Vector2 add = new Vector2(pos.x + moveDir, Random.Range(pos.y - 0.8f, pos.y + 0.8f));
                pos = add;
                path.Add(add);
            }
            // The last point mirrors the start x, so the fish always leaves on the opposite edge.
            Vector2 end = new Vector2(-startPos.x, Random.Range(-y_pos_range, y_pos_range));
            path.Add(end);
        }
        else if (moveType == FishMoveType.Vertical)
        {
            for (int i = 0; i < 6; i++)
            {
                // Each of six steps rises 2 to 3 units and drifts up to 0.3 sideways, so a fish
                // starting at y = -6 ends between y = 6 and 12.
                Vector2 add = new Vector2(Random.Range(pos.x - 0.3f, pos.x + 0.3f), pos.y + Random.Range(2f, 3f));
                pos = add;
                path.Add(add);
            }
        }
        return path;
    }

}
