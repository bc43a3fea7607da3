/*
 * Computes NavMesh routes between two points and derives travel time and in-between positions from
 * them. CalcNavMesh is the core: it lifts the start slightly, snaps start and target onto the mesh
 * when the direct route falls short, asks Unity for a path, and returns its corners dropped to the
 * ground. When planning fails, it returns just the start and the target. GetMoveTime and
 * CalcPlayerPosition both walk that list, one summing segment lengths and the other advancing
 * along them by elapsed time. The static hit field is scratch space shared by CalcNavMesh,
 * IsNavMeshOver and CalibratePositionOnNavMesh, so each call overwrites it.
 */
using UnityEngine;

using System.Collections.Generic;

public class ActorMoveController
{
    private static NavMeshHit hit;

    public static List<Vector3> CalcNavMesh(Vector3 startPos, Vector3 targetPos, out bool isResonable)
    {
        // Stays false on each early return except the one for fewer than two corners, which sets
        // it true.
        isResonable = false;

        List<Vector3> navPositions = new List<Vector3>();

        // 지면에 ?단편 시키는 처리      
        Vector3 agentStartPos = startPos + new Vector3(0.0f, 0.01f, 0.0f);
        
        // If the path from the lifted start already ends within one horizontal unit of the target,
        // both points are used as given and no snapping is done.
        if ( !IsLinkedRotue(agentStartPos, targetPos))
        {
            if (!SamplePosition(agentStartPos, out hit, 10.0f, NavMesh.AllAreas))
            {
                A2X.LogError("SamplePosition start error!");
                navPositions.Add(agentStartPos);
                navPositions.Add(targetPos);
                return navPositions;
            }

            // The snapped start replaces the lifted start for all later steps, including the
            // fallback lists.
            agentStartPos = hit.position;

            if (!SamplePosition(targetPos, out hit, 10.0f, NavMesh.AllAreas))
            {
                A2X.LogError("SamplePosition targetPos error!");
                navPositions.Add(agentStartPos);
                navPositions.Add(targetPos);
                return navPositions;
            }

            targetPos = hit.position;

            // Both points now sit on the mesh, but they may lie on separate islands, so
            // reachability is checked again.
            if (!IsLinkedRotue(agentStartPos, targetPos))
            {
                A2X.LogError("SamplePosition link error!");
                navPositions.Add(agentStartPos);
                navPositions.Add(targetPos);
                return navPositions;
            }
        }
        
        NavMeshPath path = new NavMeshPath();
        if (!NavMesh.CalculatePath(agentStartPos, targetPos, NavMesh.AllAreas, path))
        {
            A2X.LogError("SamplePosition unkown error 1!" + startPos + " ~ " + targetPos);
            navPositions.Add(agentStartPos);
            navPositions.Add(targetPos);
            return navPositions; 
        }

        // A successful path with fewer than two corners still reports true and returns the two end
        // points, so callers can always read index 1.
        if (path.corners.Length < 2)
        {
            isResonable = true;
            A2X.Log("SamplePosition unkown error 2! " + startPos + " ~ " + targetPos);
            navPositions.Add(agentStartPos);
            navPositions.Add(targetPos);
            return navPositions;
        }

        for (int i = 0; i < path.corners.Length; i++)
        {
            navPositions.Add(CActor.GetGroundY(path.corners[i], 0.01f));
        }

        isResonable = true;

        return navPositions;
    }

    /// <summary>
    /// Unity can report success for a partial path, so the last corner is compared with the end,
    /// ignoring height. The route counts as linked when their squared horizontal distance is at
    /// most 1. For example, corner (3,0,4) and end (3,5,4.8) give 0.64, so it is linked.
    /// </summary>
    public static bool IsLinkedRotue(Vector3 start, Vector3 end)
    {
        NavMeshPath path = new NavMeshPath();
        if (NavMesh.CalculatePath(start, end, NavMesh.AllAreas, path))
        {
            Vector3 p0 = path.corners[path.corners.Length - 1];
            end.y = p0.y = 0;

            float disMagnitude = (end - p0).sqrMagnitude;

            if (disMagnitude <= 1.0f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses a fixed one-unit radius and overwrites the shared hit field.
    /// </summary>
    public static bool IsNavMeshOver(Vector3 pos)
    {
        return NavMesh.SamplePosition(pos, out hit, 1f, NavMesh.AllAreas);
    }

    // 네비메쉬 오브젝트가 없는 경우도 체크한다
    public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
    {
        // With no DungeonScene instance, this returns false with a default hit, so every caller
        // takes its failure branch.
        if (DungeonScene.Instance == null)
        {
            hit = new NavMeshHit();
            return false;
        }

        // The maxDistance argument does not drive the search. The radius starts at 10 and grows by
        // 10 per miss, so the radii tried are 10, 20 and so on up to 100, ten tries in all. It
        // fails once the radius reaches 110.
        float max_dis = 10.0f;
        float add_disU = 10.0f;

        while (true)
        {
            if (NavMesh.SamplePosition(sourcePosition, out hit, max_dis, areaMask))
            {
                return true;
            }
            else
            {
                max_dis += add_disU;

                if (max_dis > 100.0f)
                {
                    A2X.LogError("SamplePosition error!!! " + sourcePosition);
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// 네비매쉬 위에 있지않으면 강제로 근처 위로 보정한다
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static Vector3 CalibratePositionOnNavMesh(Vector3 pos)
    {
        if (SamplePosition(pos, out hit, 10.0f, NavMesh.AllAreas))
        {
            pos = hit.position;
        }
        else
        {
            A2X.LogError("CalibratePositionOnNavMesh failed!!");
        }

        pos = CActor.GetGroundY(pos);

        return pos;
    }

    /// <summary>
    /// 이동시간을 구한다.
    /// </summary>
    /// <returns>The move time.</returns>
    /// <param name="start">Start.</param>
    /// <param name="dest">Destination.</param>
    public static float GetMoveTime(Vector3 start, Vector3 dest, float fMoveSpeed, ref Vector3 destPos)
    {
        bool isReasonable;
        List<Vector3> navPositions = ActorMoveController.CalcNavMesh(start, dest, out isReasonable);
        // The last element is the snapped target, the final ground-adjusted corner, or the raw
        // target, depending on which branch CalcNavMesh took.
        destPos = navPositions[navPositions.Count - 1];

        return GetMoveTime(navPositions, fMoveSpeed);
    }

    /// <summary>
    /// 이동시간을 구한다.
    /// </summary>
    /// <returns>The move time.</returns>
    /// <param name="navPositions">Nav positions.</param>
    public static float GetMoveTime(List<Vector3> navPositions, float fMoveSpeed)
    {
        // Sums the straight segment lengths and divides by speed. For (0,0,0), (3,0,4), (3,0,10)
        // at speed 2, the length is 5+6=11 and the time is 5.5. A list of zero or one point gives
        // 0.
        float totalDis = 0.0f;

        for (int i = 1; i < navPositions.Count; i++)
        {
            Vector3 nowPos = navPositions[i - 1];
            Vector3 nextPos = navPositions[i];

            float dis = Vector3.Distance(nextPos, nowPos);

            totalDis += dis;
        }

        float moveTime = totalDis / fMoveSpeed;

        return moveTime;
    }

    /// <summary>
    /// 캐릭의 이동시 현재 좌표를 구한다.
    /// </summary>
    public static Vector3 CalcPlayerPosition(Vector3 start, Vector3 dest, float time, float fMoveSpeed)
    {

        // 4. 패킷이 전달된 시간만큼 클라이언트가 처리 하도록 한다.
        // (단, 패킷의 이동시간이 서버가 계산한 이동시간보다 길 경우 처리나 하지 않는다.)
        float deltaTime = Mathf.Abs(WebSocket.lobbyClient.GlobalTime - time);

        // 이동한 시간 동안 이동한 거리를 구한다.
        float moveDis = fMoveSpeed * deltaTime;

        // 갈수 있는 경로를 계산한다.
        bool isResonable;
        // The path is recomputed here, so the result matches the sender's route only if both sides
        // get the same corners from the same NavMesh.
        List<Vector3> navMeshPositions = ActorMoveController.CalcNavMesh(start, dest, out isResonable);

        float totalDis = 0.0f;
        // If the travelled distance exceeds the whole path, no segment matches and the destination
        // is returned.
        Vector3 nowPos = dest;
     
        // 5. 서버와 클라이언트가 같은 경로로 이동 했음을 확신할 수 있으므로
        // 네비메쉬 경로 1번 부터 시작해서 해당 거리가 될때 까지 루프.
        for (int i = 1; i < navMeshPositions.Count; i++)
        {
            Vector3 prevPos = navMeshPositions[i - 1];
            Vector3 aftPos = navMeshPositions[i];

            float dis = Vector3.Distance(aftPos, prevPos);

            // For the path (0,0,0), (4,0,0), (4,0,6) with moveDis 6: the first segment (4) is
            // passed and totalDis becomes 4. The second segment (6) matches with mag 2, so the
            // rate is 1/3 and the position is (4,0,2).
            if (moveDis <= totalDis + dis)
            {
                // 이전에 이동한 전체 거리를 계산 한후 나머지 거리만큼만 계산한다.
                float mag = moveDis - totalDis;

                // 해당 거리 비율을 구한다.
                float magRate = mag / dis;

                // 비율에 의한 이동
                nowPos = Vector3.Lerp(prevPos, aftPos, magRate);
                break;
            }

            totalDis += dis;
        }

        return nowPos;
    }
}
