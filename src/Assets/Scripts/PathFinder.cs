using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PathFinder : MonoBehaviour 
{
	private bool bFind = false;
	public GameObject Target;
	public bool IsFindPath() { return bFind; }

	public int nMaxSearchCount = 1000;
	/// <summary>
	/// Seconds between search attempts in FindProc.
	/// </summary>
	public float fSearchRatio = 0.5f;

	private int[] start_row_col = new int[] { -1, -1 };
	private int[] end_row_col = new int[] { -1, -1 };
	private List<MemoryMap.Peace> liSeq = new List<MemoryMap.Peace>();
	private List<MemoryMap.Peace> liOpened = new List<MemoryMap.Peace>();
	private List<MemoryMap.Peace> liClosed = new List<MemoryMap.Peace>();
	private MemoryMap map;

	public List<MemoryMap.Peace> GetPath()
	{
		return liSeq;
	}

	public void Init(MemoryMap _map, bool _exe = true)
	{
		map = _map;
		if (_exe)
		{
			Excute();
		}
	}

	/// <summary>
	/// Calling this again cancels the running search loop and starts a new one.
	/// </summary>
	public void Excute()
	{
		if (procFind != null)
		{
			StopCoroutine(procFind);
		}

		procFind = StartCoroutine(FindProc());
	}

	Coroutine procFind;
	IEnumerator FindProc()
	{
		WaitForSeconds wait = new WaitForSeconds(fSearchRatio);

		int[] prev_start_row_col = new int[] { -1, -1 };
		int[] prev_end_row_col = new int[] { -1, -1 };

		while (true)
		{
			// 타겟이 없거나, 목표 지점을 찾았으면...
			if (Target == null || liSeq.Count > 0)
			{
				yield return null;
			}
			else
			{
				Vector2 start_pos = gameObject.transform.position;
				Vector2 end_pos = Target.transform.position;
				// map must already be set through Init.
				start_row_col = map.ConvertWorldToIndex(start_pos);
				end_row_col = map.ConvertWorldToIndex(end_pos);

				liSeq = SearchPath();
			}
			
			DebugDrawPath();


			yield return wait;

			prev_start_row_col = start_row_col;
			prev_end_row_col = end_row_col;
		}
	}

	void DebugDrawPath()
	{
		
	}

	public List<MemoryMap.Peace> SearchPath(Vector2 _start, Vector2 _end)
	{
		return SearchPath(map.ConvertWorldToIndex(_start), map.ConvertWorldToIndex(_end));
	}

	List<MemoryMap.Peace> SearchPath(int[] _start, int[] _end)
	{
		start_row_col = _start;
		end_row_col = _end;
		return SearchPath();
	}

    // A* 알고리즘 비슷한걸로 찾는데..
	List<MemoryMap.Peace> SearchPath ()
	{
		List<MemoryMap.Peace> li = new List<MemoryMap.Peace>();

		liOpened.Clear();
		liClosed.Clear();

		// Scores and parents are stored on the shared Peace objects, so they are cleared before
		// every search.
		map.ResetPathData();

		MemoryMap.Peace StartPeace = map.GetPeace(start_row_col);
		MemoryMap.Peace EndPeace = map.GetPeace(end_row_col);

		if (StartPeace == null || EndPeace == null)
		{
			bFind = false;
			return li;
		}

		liOpened.Add(StartPeace);

		while (true)
		{
            // 드럽게 비효율적이게 보여.. 0_0;;
            // F 점수 순서대로 리스트 재정렬
			liOpened = liOpened.OrderBy(o => o.nF).ToList();

            // 맨 앞에서 가져옴
			MemoryMap.Peace CurPeace = liOpened[0];
            // 삭제 먼저하든가.. 왜 먼저 추가함;;
			liClosed.Add(CurPeace);
			liOpened.Remove(CurPeace);

            // 현재 검사 중인 target 이 끝일 경우
			MemoryMap.Peace find = liClosed.Find(itr => itr.Row_Col == EndPeace.Row_Col);
			if (CurPeace.Row_Col == EndPeace.Row_Col || find != null)
			{
                // 끝을 찾았으면 저장해 두었던 Parent 를 통해서 경로 복원
				li.Clear();
				// Follows Parent links back, so the path starts at the start tile and ends at the
				// goal.
				for (MemoryMap.Peace p = CurPeace; p != null; p = p.Parent)
				{
					li.Insert(0, p);
				}
				bFind = true;

				// 어라 조건이 뭔...
				if (find != null && find != CurPeace)
				{
					bFind = false;
				}

				break;
			}


            // 현재 점에서 시작해서...
			for (int r = -1; r <= 1; r++)
			{
				for (int c = -1; c <= 1; c++)
				{
					if (c == 0 && r == 0)
						continue;

					MemoryMap.Peace around = map.GetPeace(CurPeace.Row_Col[0] + r, CurPeace.Row_Col[1] + c);
                    // 다음 갈 칸이 없거나 칸이 Wall 이면...
					if (around == null)
						continue;
					if (around.nState == 1)
						continue;
											
                    // 지나가면 안되는 길이면 패스
					if (c * r != 0)
					{
						MemoryMap.Peace _left = map.GetPeace(CurPeace.Row_Col[0], CurPeace.Row_Col[1] + c);
						MemoryMap.Peace _up = map.GetPeace(CurPeace.Row_Col[0] + r, CurPeace.Row_Col[1]);

						// 우상일 경우 상, 좌중 하나라도 블럭이면 패스
						// 우하일 경우 하, 좌중 하나라도 블럭이면 패스
						// 좌하일 경우 하, 우중 하나라도 블럭이면 패스
						// 좌상일 경우 상, 우중 하나라도 블럭이면 패스
						if (_up.nState == 1 && _left.nState == 1)
						{
							continue;
						}
					}
					
					// 검색한 창고에 있으면 패스
					MemoryMap.Peace find2 = liClosed.Find(itr => itr.Row_Col == around.Row_Col);
					if (find2 != null)
					{
						continue;
					}
					
					// Straight steps cost 10 and diagonals 14, an integer form of 1 and sqrt(2). H
					// is Manhattan distance times 10, e.g. 3 tiles away gives 30.
					int tempG = CurPeace.nG + (c * r == 0 ? 10 : 14);	// 패스 비용 계산 (대각선 1.4배)
					int tempH = (around - EndPeace) * 10;	// 마지막 타일까지 걸리는 비용 계산
					int tempF = tempG + tempH;
					
                    // 검색 리스트에 없으면??
					MemoryMap.Peace find3 = liOpened.Find(itr => itr.Row_Col == around.Row_Col);
					if (find3 == null)
					{
						around.nF = tempF;
						around.nG = tempG;
						around.nH = tempH;
						around.Parent = CurPeace;

						liOpened.Add(around);
					}
                    // 이미 검색창고가 있으면 뭔일?
					else if (find3.nG > tempG)
					{
						find3.Parent = CurPeace;
						find3.nF = tempF;
						find3.nG = tempG;
						find3.nH = tempH;
					}
				} // end 2nd for
			} // end 1st for

            // 조회된 타겟이 없으면
			if (liOpened.Count == 0)
			{
				li.Clear();
				bFind = false;
				break;
			}
            // 검색한 타겟이 전체 맵 수보다 커서 루프를 돌면
			if (liOpened.Count > map.nTileXCount * map.nTileYCount)
			{
				bFind = false;
				break;
			}

		} // end - big while


		// Draws the path for 60 seconds, only when it has more than two tiles.
		if (li.Count > 2)
		{
			for (int i = 0; i < li.Count - 1; i ++)
			{
				Debug.DrawLine(li[i].vCenter, li[i + 1].vCenter, Color.green, 60);
			}
		}

        // 끝!!
		return li;
	} // end - 검색

} // end - PathFinder
