using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 맵 전체를 Peace 라는 단위로 쪼개어 관리
/// </summary>
public class MemoryMap : MonoBehaviour 
{
	public bool bDontDestory = true;

	public int nTileXCount = 36;
	public int nTileYCount = 20;

	/// <summary>
	/// Tile side in world units; the default 36x20 grid spans 40.32 x 22.4.
	/// </summary>
	public float fTileSize = 1.12f;

	public Vector2 vAdjstPoint = Vector2.zero;
	private bool bInit = false;
	private float fMaxWidthSize;
	private float fMaxHeightSize;
	private float fHalfTileSize;
	private float fHalfWidth;
	private float fHalfHeight;

	/// <summary>
	/// Indexed Map[row][col]; row follows world y and col follows world x.
	/// </summary>
	private List<List<Peace>> Map = new List<List<Peace>>();

    /// <summary>
    /// 조각 조각 단위로 쪼개진 맵
    /// </summary>
	void Start()
	{
		// The Peace objects must exist before Init fills them in, which is why Init runs after
		// this loop.
		Map.Clear();

		// 타일 갯수에 맞게 동적할당
		for (int row = 0; row < nTileYCount; row++)
		{
			List<Peace> li = new List<Peace>();

			for (int col = 0; col < nTileXCount; col++)
			{
				var p = new Peace {
					nState = 0,
					vCenter = Vector2.zero
				};
				li.Add(p);
			}

			Map.Add(li);
		}

		// 타일 정보 초기화
		Init();

		if (bDontDestory)
		{
			DontDestroyOnLoad(gameObject);
		}
	} // end - Start()

    // 맵의 각 타일의 포지션 및 옵셋 정보 초기화
	public void Init()
	{
		// Runs once only; later calls keep the existing positions and states.
		if (!bInit)
		{
			// 맵의 끝과 끝 쪽 정보
			fMaxWidthSize = nTileXCount * fTileSize;
			fMaxHeightSize = nTileYCount * fTileSize;

			fHalfTileSize = fTileSize / 2f;
			fHalfWidth = fMaxWidthSize / 2f;
			fHalfHeight = fMaxHeightSize / 2f;

			// 실제 데이터 초기화
			for (int row = 0; row < nTileYCount; row++)
			{
				for (int col = 0; col < nTileXCount; col++)
				{
					// Centres the grid on the origin, shifted by -vAdjstPoint. With the defaults
					// tile (0,0) is at (-19.6, -10.64).
					Vector2 center_pos = new Vector2
					(
						col * fTileSize - vAdjstPoint.x + fHalfTileSize - fHalfWidth,
						row * fTileSize - vAdjstPoint.y + fHalfTileSize - fHalfHeight
					);

					// 좌하단 끝
					Vector2 min_pos = center_pos - Vector2.one * fHalfTileSize;

					// 우상단 끝
					Vector2 max_pos = center_pos + Vector2.one * fHalfTileSize;

					Peace p = Map[row][col];
					p.vCenter = center_pos;
					p.vMin = min_pos;
					p.vMax = max_pos;
					p.nState = 0;
					p.Row_Col = new int[] { row, col };
				}
			}
			bInit = true;
		}
	} // end - 초기화

	public void DebugDrawMap()
	{
		
	}

	public void DebugDrawRect(Peace _p)
	{
		Vector2 _left_top = new Vector2(_p.vCenter.x - fHalfTileSize, _p.vCenter.y + fHalfTileSize);
		Vector2 _right_top = new Vector2(_p.vCenter.x + fHalfTileSize, _p.vCenter.y + fHalfTileSize);
		Vector2 _right_bottom = new Vector2(_p.vCenter.x + fHalfTileSize, _p.vCenter.y - fHalfTileSize);
		Vector2 _left_bottom = new Vector2(_p.vCenter.x - fHalfTileSize, _p.vCenter.y - fHalfTileSize);

		Color _prev = new Color(1f, 0f, 1f);
		Color _after = new Color(1f, 0.25f, 0.25f);

		// Lines last 99999 seconds and ignore depth: magenta for state 0, reddish for any other
		// state.
		Debug.DrawLine(_left_top,		_right_top,		_p.nState == 0 ? _prev : _after, 99999f, false);
		Debug.DrawLine(_right_top,		_right_bottom,	_p.nState == 0 ? _prev : _after, 99999f, false);
		Debug.DrawLine(_right_bottom,	_left_bottom,	_p.nState == 0 ? _prev : _after, 99999f, false);
		Debug.DrawLine(_left_bottom,	_left_top,		_p.nState == 0 ? _prev : _after, 99999f, false);
	}

	public void ConvertBoxToPeace(BoxCollider2D _box)
	{
		Vector2 min = _box.bounds.min;
		Vector2 max = _box.bounds.max;

		// 둘 간의 최소 간격을 잡는다.
		float _size_x = Mathf.Clamp(max.x - min.x, fTileSize, fMaxWidthSize);
		float _size_y = Mathf.Clamp(max.y - min.y, fTileSize, fMaxHeightSize);

		// 커버 범위만큼 채우기
		int row = (int)(_size_y / fTileSize) + (int)(_size_y % fTileSize);
		int col = (int)(_size_x / fTileSize) + (int)(_size_x % fTileSize);

		for (int r = 0; r < row; r++)
		{
			for (int c = 0; c < col; c++)
			{
				// Samples one point per tile step from the box's lower-left corner; points that
				// land off the grid are ignored by SetPeace.
				Vector2 pos = new Vector2(c * fTileSize + fHalfTileSize + vAdjstPoint.x + min.x, r * fTileSize + fHalfTileSize + vAdjstPoint.y + min.y);

				SetPeace(pos, 1);
			}
		}
	}

	public void SetPeace(int _row, int _col, int _state)
	{
		Peace p = GetPeace(_row, _col);
		if (p != null)
		{
			p.nState = _state;
		}
	}
	
	public void SetPeace(Vector2 _world_pos, int _state)
	{
		int[] rc = ConvertWorldToIndex(_world_pos);
		SetPeace(rc[0], rc[1], _state);
	}

	public Peace GetPeace(int _row, int _col)
	{
		// Out-of-range indices return null instead of throwing, so callers must check the result.
		if (0 <= _row && _row < nTileYCount &&
			0 <= _col && _col < nTileXCount)
		{
			return Map[_row][_col];
		}

		return null;
	}

	public Peace GetPeace(int[] _row_col)
	{
		// Expects [row, col], the same order ConvertWorldToIndex returns.
		return GetPeace(_row_col[0], _row_col[1]);
	}
	
	public Peace GetPeace(Vector2 _world_pos)
	{
		int[] rc = ConvertWorldToIndex(_world_pos);
		return GetPeace(rc[0], rc[1]);
	}
	
	public int[] ConvertWorldToIndex(Vector2 _world_pos)
	{
		int[] re = new int[2];

		// With the defaults, world (0,0) maps to row 10, col 18. vAdjstPoint is not applied here.
		// Results can be negative or past the grid, and the half sizes are zero before Init.
		re[0] = Mathf.FloorToInt((_world_pos.y + fHalfHeight) / fTileSize);
		re[1] = Mathf.FloorToInt((_world_pos.x + fHalfWidth) / fTileSize);
		
		return re;
	}

    // 맵의 H,G,F 상태값 초기화
	public void ResetPathData()
	{
		// Clears only the search scores and parents; tile states are kept.
		for(int i = 0; i < nTileYCount; i++)
		{
			for(int j = 0; j < nTileXCount; j++)
			{
				if (GetPeace(i, j) != null)
				{
					GetPeace(i, j).Reset();
				}
			}
		}
	}

    // 빈 타일 리스트 반환
	public List<Peace> GetEmptyTile()
	{
		List<Peace> li = new List<Peace>();
		foreach(var m in Map)
		{
			// Returns every state-0 tile in row order; a map that is all walls gives an empty
			// list.
			li.AddRange(m.Where(cell => cell.nState == 0).ToList());
		}
		return li;
	}
	
	public class Peace
	{
		// state
		// 0 : 평범한 대지
		// 1 : 벽
		public int nState = 0;
		
		public int nG = 0;		// 걸음수
		public int nH = 0;		// 목표까지의 예상 거리
		public int nF = 0;		// nG + nH
		
		public Peace Parent;	// 검색 위치에 도달할 수 있는 타일
		public int[] Row_Col = new int[2];
		public Vector2 vCenter = Vector2.zero;
		public Vector2 vMin = Vector2.zero;
		public Vector2 vMax = Vector2.zero;	
	
		public void Reset()
		{
			nG = 0;
			nH = 0;
			nF = 0;
			Parent = null;
		}
		
		// 연산자 오버로딩
		public static int operator - (Peace _lhs, Peace _rhs)
		{
			// Manhattan distance in tiles: (2,3) - (5,1) = 3 + 2 = 5.
			return Mathf.Abs(_lhs.Row_Col[1] - _rhs.Row_Col[1]) + Mathf.Abs(_lhs.Row_Col[0] - _rhs.Row_Col[0]);
		}
	}
} // end - MemoryMap
