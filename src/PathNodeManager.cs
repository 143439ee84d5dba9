/*
 * Finds shortest routes between waypoints with A* search. Start maps each waypoint's m_ID to a
 * dense index shared by m_AllNode and m_AllAStartNode. ComputeRoute runs the search in one call,
 * and GenRouteCoroutine runs the same search spread over several frames. Both repeatedly expand
 * the lowest-F entry of m_OpenList, move it to m_CloseList and relax its connections; once the
 * destination is popped, GenRoute walks m_FromIndex back to build the route. The open and closed
 * lists and each node's F, G and FromIndex are fields reused by every search, so only one search
 * should be in progress at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 各路点管理
/// </summary>
public class PathNodeManager : MonoBehaviour
{
    /// <summary>
    /// Start reads the first 78 entries, so the array must be at least that long; null entries are
    /// skipped.
    /// </summary>
    public PathNodeClass[] m_WayPoints;

    #region Variables
    //所有路点
    private List<PathNodeClass> m_AllNode = new List<PathNodeClass>();
    //路点的编号映射（因为路点的编号编极有可能不是连续的，或甚至不是从0开始的，为了下标从0开始并且从连续对路点查询，需要对路点的编号进行映射） 
    private Dictionary<int, int> m_NodeIDMapping = new Dictionary<int, int>();

    //用于计算所需要的临时数据结构

    //使用Astar算法计算所需要的权值结构
    class AStarNodeClass
    {
        //当前路点在map中的下标
        public int m_Index;
        //当前路点的F值
        public float m_F;
        //当前路点的G值
        public float m_G;
        //某一条合适到达目标路点的最佳路径上当前路点的前一个路点，用于最后生成路径的时候用
        public int m_FromIndex;

        //构造函数
        public AStarNodeClass(int index)
        {
            // m_FromIndex -1 marks the start of a route, and GenRoute stops tracing there.
            m_Index = index;
            m_F = 0;
            m_G = 0;
            m_FromIndex = -1;
        }
    };
    //当前尚待处理的路点，
    private List<AStarNodeClass> m_OpenList = new List<AStarNodeClass>();
    //已处理完毕的路点
    private List<AStarNodeClass> m_CloseList = new List<AStarNodeClass>();
    //所有路点的评估权值
    private List<AStarNodeClass> m_AllAStartNode = new List<AStarNodeClass>();


    #endregion

    //启动
    void Start()
    {
        //对所需要的数据进行初始化
        m_AllNode.Clear();
        m_NodeIDMapping.Clear();
        m_AllAStartNode.Clear();
        for (int i = 0; i < 78; i++)
        {
            PathNodeClass PNode = m_WayPoints[i];
            if (PNode != null)
            {
                m_AllNode.Add(PNode);
                // Indices stay dense: if entry 3 is null, entry 4 gets index 3. Dictionary.Add
                // throws on a repeated key, so every m_ID must be unique.
                m_NodeIDMapping.Add(PNode.m_ID, m_AllNode.Count - 1);
                m_AllAStartNode.Add(new AStarNodeClass(m_AllNode.Count - 1));
            }
        }
    }

    //对权值进行排序(alogrithm::sort)
    void SortOpenList()
    {
        // Sorts ascending by F, so index 0 is always the cheapest node to expand next; List.Sort
        // is not stable, so ties come back in no fixed order.
        m_OpenList.Sort(
                       delegate(AStarNodeClass A, AStarNodeClass B)
                       {
                           return A.m_F.CompareTo(B.m_F);
                       }
                       );
    }

    //根据传入的起始路点id和终点路点id生成一条可行的路径（越早找到的比越晚找到的更好），生成的路径
    //已路点id来表示
    public List<int> ComputeRoute(int startID,int destID)
    {
        // Unknown start or destination IDs give null, while equal IDs give a one-element list.
        if (!m_NodeIDMapping.ContainsKey(startID) || !m_NodeIDMapping.ContainsKey(destID))
            return null;

        //初始化算法所需数据结构和中间所需要的变量
        List<int> ResultList = new List<int>();

        //如果初始和结束点是同一个点，直接返回
        if (startID == destID)
        {
            ResultList.Add(startID);
            return ResultList;
        }

        int StartIndex = m_NodeIDMapping[startID];
        int DestIndex = m_NodeIDMapping[destID];

        //生成所有点到终点的H值
        for (int i = 0; i < m_AllNode.Count; i++)
        {
            // ComputeH refreshes each node's m_H against the current destination; this has to
            // happen before any F value is computed below.
            m_AllNode[i].ComputeH(m_AllNode[DestIndex]);
        }

        //设置起始点的F值并加入到OpenList中，已准备进入算法的迭代阶段
        AStarNodeClass Node = m_AllAStartNode[StartIndex];
        Node.m_F = Node.m_G + m_AllNode[StartIndex].m_H;
        Node.m_FromIndex = -1;
        m_OpenList.Clear();
        m_CloseList.Clear();
        m_OpenList.Add(Node);


        float tempG2 = 0;
        int tempIndex = 0;

        //迭代寻找最佳路径
        while (m_OpenList.Count > 0)
        {
            //从openlist列表中pop出F值最小的路点
            AStarNodeClass ANode = m_OpenList[0];
            // Taking index 0 gives the lowest F because the list is re-sorted after every
            // expansion.
            m_OpenList.RemoveAt(0);
            m_CloseList.Add(ANode);
            //如果已经是目标路点，则找到了最佳路径，生成从目标路点反向想初始路点追溯的路径
            if (ANode.m_Index == DestIndex)
            {
                GenRoute(ANode, ResultList);
                return ResultList;
            }

            PathNodeClass PNode = m_AllNode[ANode.m_Index];
            //遍历所有相连的点，计算F，G，H值
            for (int i = 0; i < PNode.ConnectNodeCount; i++)
            {
                PathNodeClass PNode2 = PNode.GetConnectNode(i);
                // Neighbours are found by ID through m_NodeIDMapping, so every connected node must
                // also be a waypoint registered in Start.
                AStarNodeClass ANode2 = m_AllAStartNode[m_NodeIDMapping[PNode2.m_ID]];

                // Example: current G 2, step cost 3 and neighbour H 4 give G 5 and F 9.
                float Tempg = ANode.m_G + PNode2.GetDeltaG(PNode);
                float Tempf = Tempg + PNode2.m_H;
                // Returns 0 when the neighbour is in neither list, 1 when it is open and 2 when it
                // is closed, and fills tempG2 with its stored G and tempIndex with its position in
                // that list.
                int State = CheckANodeState(ANode2, ref tempG2, ref tempIndex);

                //对于一个相连的点，若在在openlist和closelist中都没有找到，则更新它的权值，并把它加入到openlist中
                if (State == 0)
                {
                    ANode2.m_F = Tempf;
                    ANode2.m_G = Tempg;
                    ANode2.m_FromIndex = ANode.m_Index;
                    m_OpenList.Add(ANode2);
                }
                else
                {
                    //对于一个相连的点，若这次的G值更小，则说明之前已经处理过的点这次更近，所以更新它的F，G和FromIndex，并当它从closelist中找到，则需要把它加入到openlist中以便重新计算
                    if (tempG2 > Tempg)
                    {
                        ANode2.m_F = Tempf;
                        ANode2.m_G = Tempg;
                        ANode2.m_FromIndex = ANode.m_Index;
                        // A closed node reached more cheaply is reopened so its neighbours also
                        // get the lower cost; an open node only needs new values, because the list
                        // is re-sorted anyway.
                        if (State == 2)
                        {
                            m_OpenList.Add(ANode2);
                            m_CloseList.RemoveAt(tempIndex);
                        }

                    }
                }
            }
            SortOpenList();
        }

        // Reached only when the open list empties without popping the destination, so the returned
        // list is empty.
        return ResultList;
    }

    //带协程的最佳路径计算函数，用法与上一个函数类似，只是所需的用时较久
    //startID：起始点, destID：终点, resultlist：计算的路径, yieldstep：在计算过程中迭代的个数达到或超过该参数后就停止一帧再继续计算
    public IEnumerator GenRouteCoroutine(int startID, int destID, List<int> resultlist, int yieldstep)
    {
        // Unknown IDs leave resultlist empty rather than returning null as ComputeRoute does.
        resultlist.Clear();
        if (!m_NodeIDMapping.ContainsKey(startID) || !m_NodeIDMapping.ContainsKey(destID))
        {
            yield break;
        } 
        if (startID == destID)
        {
            resultlist.Add(startID);
            yield break;
        }

        int StartIndex = m_NodeIDMapping[startID];
        int DestIndex = m_NodeIDMapping[destID];

        for (int i = 0; i < m_AllNode.Count; i++)
        {
            m_AllNode[i].ComputeH(m_AllNode[DestIndex]);
        }

        // Yields once after the H pass, so that pass and the search run on different frames.
        yield return null;//将计算的第一个大而消耗性能的阶段分离出去

        AStarNodeClass Node = m_AllAStartNode[StartIndex];
        Node.m_F = Node.m_G + m_AllNode[StartIndex].m_H;
        Node.m_FromIndex = -1;
        m_OpenList.Clear();
        m_CloseList.Clear();
        m_OpenList.Add(Node);

        float tempG2 = 0;
        int tempIndex = 0;
        int stepcount = 0;//当前已计算的迭代个数
        //计算直至没有符合条件的路点
        while (m_OpenList.Count > 0)
        {
            AStarNodeClass ANode = m_OpenList[0];
            m_OpenList.RemoveAt(0);
            m_CloseList.Add(ANode);

            if (ANode.m_Index == DestIndex)
            {
                GenRoute(ANode, resultlist);
                yield break;
            }

            PathNodeClass PNode = m_AllNode[ANode.m_Index];
            if (PNode.ConnectNodeCount < 1)
                continue;
            for (int i = 0; i < PNode.ConnectNodeCount; i++)
            {
                PathNodeClass PNode2 = PNode.GetConnectNode(i);
                AStarNodeClass ANode2 = m_AllAStartNode[m_NodeIDMapping[PNode2.m_ID]];

                float Tempg = ANode.m_G + PNode2.GetDeltaG(PNode);
                float Tempf = Tempg + PNode2.m_H;
                int State = CheckANodeState(ANode2, ref tempG2, ref tempIndex);
                if (State == 0)
                {
                    ANode2.m_F = Tempf;
                    ANode2.m_G = Tempg;
                    ANode2.m_FromIndex = ANode.m_Index;
                    m_OpenList.Add(ANode2);
                }
                else
                {
                    if (tempG2 > Tempg)
                    {
                        ANode2.m_F = Tempf;
                        ANode2.m_G = Tempg;
                        ANode2.m_FromIndex = ANode.m_Index;
                        if (State == 2)
                        {
                            m_OpenList.Add(ANode2);
                            m_CloseList.RemoveAt(tempIndex);
                        }

                    }
                }
            }
            // Counts examined connections, not expanded nodes: with yieldstep 50, a node with 3
            // links adds 3, and the coroutine pauses a frame once the total reaches 50.
            stepcount += PNode.ConnectNodeCount;
            SortOpenList();
            //在迭代的时候，当计算到一定次数时去掉一帧
            if (stepcount>=yieldstep)
            {
                yield return null;
                stepcount = 0;
            }
        }
    }

    //根据路点node生成路径list
    void GenRoute(AStarNodeClass node, List<int> list)
    {
        list.Clear();
        AStarNodeClass TempNode = node;
        // Follows m_FromIndex from the destination back to the start and then reverses:
        // destination D reached from B, and B from start S, gives D, B, S, reversed to S, B, D.
        do 
        {
            list.Add( m_AllNode[TempNode.m_Index].m_ID);
            int index = TempNode.m_FromIndex;
            if (index < 0)
                TempNode = null;
            else
                TempNode = m_AllAStartNode[index];
        } while (TempNode != null);
        list.Reverse();
    }

    //检查一个路点的状态（已处理、未处理或不在openlist或closelist中）
    int CheckANodeState(AStarNodeClass node, ref float g, ref int index)
    {
        // Linear scans over both lists, checking the open list first.
        for (int i=0;i<m_OpenList.Count;i++)
        {
            if (m_OpenList[i] == node)
            {
                index = i;
                g = m_OpenList[i].m_G;
                return 1;
            }
        }

        for (int j = 0; j < m_CloseList.Count; j++)
        {
            if (m_CloseList[j] == node)
            {
                index = j;
                g = m_CloseList[j].m_G;
                return 2;
            }
        }

        return 0;
    }

    //根据路点的id获取该路点的位置
    public Vector3 GetNodePos(int id)
    {
        if( m_NodeIDMapping.ContainsKey(id) )
        {
            return  m_AllNode[m_NodeIDMapping[id]].gameObject.transform.position;
        }
        else
        {
            // Unknown IDs return the origin instead of failing.
            return Vector3.zero;
        }
    }
}
