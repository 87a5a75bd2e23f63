/*
 * Owns one level's 9x9 tile grid and its unit list, and decides when the level is cleared or
 * failed. Awake registers the static Instance and gathers units under MapUnits plus the main
 * avatar; OnEnable indexes the tiles, sets the camera skybox and subscribes to the block-coding
 * Play event, which switches the game to Playing. Each frame, once the block program has finished
 * while Playing, standing on the end tile opens the clear popup and anything else the retry popup;
 * otherwise a Die state stops the program and opens the retry popup. The search methods filter the
 * unit list by liveness, type, distance and view cone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcStageGameMap : DcBaseObject
    {
        public static DcStageGameMap Instance;

        protected Transform _unitRoot;
        protected List<DcMapUnit> _allUnits;
        protected Transform _tileMapRoot;
        protected DcTileMap[] _tileMaps;
        protected DcTileMap _startTile;
        protected DcTileMap _endTile;
        public Material SkyboxMaterial;
        public List<DcMapUnit> AllUnits => _allUnits;
        public IEnumerable<DcAvatar> AllAvatars => _allUnits.OfType<DcAvatar>();
        public DcMainAvatar MainAvatar => DcMainAvatar.Instance;

        public override void Awake()
        {
            base.Awake();

            // DcMainAvatar and DcMapUnit reach the map through this static; the last map to run
            // Awake replaces it.
            Instance = this;

            _tileMapRoot = transform.Find("TileMaps");

            _unitRoot = transform.Find("MapUnits");
            // Collected once here; the search methods see only units in this list.
            _allUnits = _unitRoot.GetComponentsInChildren<DcMapUnit>().ToList();
            // Comes from DcMainAvatar.Instance, which that avatar sets in its own OnEnable.
            _allUnits.Add(MainAvatar);
        }
        public override void OnEnable()
        {
            base.OnEnable();

            initTileMaps();//모든 유니트에서 호출되면 안됨. 한번만.

            // Needs an object named Main Camera carrying a Skybox component.
            GameObject.Find("Main Camera").GetComponent<Skybox>().material = SkyboxMaterial;

            // Paired with StopListening in OnDisable, so a disabled map no longer reacts to Play.
            BE2_EventsManager.StartListening(BE2EventTypes.OnPlay, OnBlockCoding_Play);
        }

        public override void OnDisable()
        {
            BE2_EventsManager.StopListening(BE2EventTypes.OnPlay, OnBlockCoding_Play);
            base.OnDisable();
        }

        [System.Serializable]
        public class NLevelSetting
        {
            public float GameTime;//제한 시간
            public int Item_Meat_Count;//고기 개수
            public int Item_Egg_Rescue;//알 구출 갯수
            public int Item_Egg_Destroy;//알 파괴 갯수
        }
        public NLevelSetting LevelSetting = new NLevelSetting();

        [System.Serializable]
        public class NCodeBlockSetting
        {
        }

        public NCodeBlockSetting CodeBlockSetting = new NCodeBlockSetting();

        public void OnStartGameLevel()
        {
            DcNetDataCenter.InitGameLevel(LevelSetting.GameTime);
            // Starts paused: updateMovement and the clear check act only after the Play event sets
            // Playing.
            DcNetDataCenter.GameState = eGameState.Pause;

            if (_startTile != null)
            {
                // Skipped when initTileMaps found no Start tile or stopped early on an empty cell.
                MainAvatar.OnStartGameLevel(_startTile.TilePosition);
                MainAvatar.SetInitDirection(_startTile.MoveDirection);//초기 방향 설정
            }

        }

        public virtual void Update()
        {
            // Playing with no block program running means the program has ended, so the avatar's
            // current tile decides clear or retry.
            if ((DcNetDataCenter.GameState == eGameState.Playing) &&
               (!BE2_ExecutionManager.instance.IsPlaying()))
            {
                Debug.Log ("ClearCheck");

                if (_endTile == MainAvatar.CurrentTileMap)
                {
                    DcWindow_MainGame.Instance.OpenLevelClearPopup();

                    MainAvatar.Animator.ResetTrigger("Move");
                }
                else
                    DcWindow_MainGame.Instance.OpenRetryPopup(1f);
            }
            else
            {
                // Runs in the else branch, so it covers Pause and a program still running; Stop
                // halts the block program before the retry popup opens.
                if (MainAvatar.ActionState == eAvatarState.Die)
                {
                    BE2_ExecutionManager.instance.Stop();
                    DcWindow_MainGame.Instance.OpenRetryPopup(1f);

                    MainAvatar.Animator.ResetTrigger("Move");
                }
            }

            //타이머 임시
            if (Input.GetKeyDown(KeyCode.F1))
            {
                // Debug key that adds 30 to the game timer.
                DcNetDataCenter.GameTimer += 30;
            }
        }

        protected virtual void OnBlockCoding_Play()
        {
            DcNetDataCenter.GameState = eGameState.Playing;
        }

        protected virtual void OnBlockCoding_Pause()
        {
            DcNetDataCenter.GameState = eGameState.Pause;
        }

        protected void initTileMaps()
        {
            var tileMaps = _tileMapRoot.GetComponentsInChildren<DcTileMap>();
            // Fixed 9x9 grid stored row by row along Z: index = z * 9 + x, so tile (3, 2) sits at
            // 21.
            _tileMaps = new DcTileMap[9 * 9];

            for (int i = 0; i < tileMaps.Length; i++)
            {
                var tileMap = tileMaps[i];
                int x = tileMap.TileX;
                int z = tileMap.TileZ;
                // Each tile must lie within 0..8 on both axes; a second tile with the same
                // coordinates overwrites the first.
                _tileMaps[z * 9 + x] = tileMap;
            }
            for (int i = 0; i < _tileMaps.Length; i++)
            {
                // The first empty cell logs its x and z and returns, leaving the start and end
                // tiles unset.
                if (_tileMaps[i] == null)
                {
                    Debug.LogError(string.Format("비어 있는 타일이 있습니다. {0}x{1}", i % 9, i / 9));
                    return;
                }
            }

            _startTile = _tileMaps.FirstOrDefault(t => t.TileType == eTileMapType.Start);
            _endTile = _tileMaps.FirstOrDefault(t => t.TileType == eTileMapType.End);
        }
        
        public DcTileMap GetTileMap(Vector3 tilePos)
        {
            return GetTileMap((int)tilePos.x, (int)tilePos.z);
        }

        public DcTileMap GetTileMap(int tileX, int tileZ)
        {
            // Coordinates off the grid return null rather than throwing.
            if (tileX < 0 || tileX >= 9 || tileZ < 0 || tileZ >= 9) return null;

            int index = tileZ * 9 + tileX;
            return _tileMaps[index];
        }

        public DcTileMap GetTileMapByWorldPosition(Vector3 worldPos)
        {
            var tilePos = DcBase.WorldToTile(worldPos);
            // X is clamped to 0..8 but Z is not: tile x = 10, z = 2 maps to index 2 * 9 + 8 = 26,
            // while a Z outside 0..8 gives an index out of range and null.
            int index = (int)tilePos.z * 9 + (int)Mathf.Clamp(tilePos.x, 0, 8);
            if (index < 0 || index >= _tileMaps.Length)
            {
                return null;
            }

            return _tileMaps[index];
        }

        public eTileState GetMapState(int tileX, int tileZ)
        {
            // Throws for off-grid coordinates, since GetTileMap then returns null.
            return GetTileMap(tileX, tileZ).State;
        }


        public Vector3 StartPosition => DcBase.TileToWorld(StartTilePosition);
        public Vector3 StartTilePosition => new Vector3(_startTile.TileX, 0, _startTile.TileZ);

        public Vector3 EndPosition => DcBase.TileToWorld(EndTilePosition);
        public Vector3 EndTilePosition => new Vector3(_endTile.TileX, 0, _endTile.TileZ);

        public DcTileMap StartTile => _startTile;
        public DcTileMap EndTile => _endTile;

        public DcTileMap GetNeighborTile(Vector3 tilePosition, eMoveDirection moveDir)
        {
            DcTileMap result = null;
            // Up is +Z and Down is -Z; None and other values give null.
            switch (moveDir)
            {
                case eMoveDirection.Left:
                    result = GetTileMap((int)tilePosition.x - 1, (int)tilePosition.z);
                    break;
                case eMoveDirection.Up:
                    result = GetTileMap((int)tilePosition.x, (int)tilePosition.z + 1);
                    break;
                case eMoveDirection.Down:
                    result = GetTileMap((int)tilePosition.x, (int)tilePosition.z - 1);
                    break;
                case eMoveDirection.Right:
                    result = GetTileMap((int)tilePosition.x + 1, (int)tilePosition.z);
                    break;
            }

            return result;
        }
        public eTileMapType GetNeighborTileType(Vector3 tilePosition, eMoveDirection moveDir)
        {
            var result = GetNeighborTile(tilePosition, moveDir);
            // A neighbour off the grid reports None.
            if (null == result)
                return eTileMapType.None;

            return result.TileType;
        }

        public virtual DcTileMap PickTileMap(Vector3 scnPos)
        {
            // Intersects the screen ray with the ground plane y = 0; a ray parallel to the plane
            // or pointing away from it returns null.
            var plane = new Plane(Vector3.up, 0);
            var ray = Camera.main.ScreenPointToRay(scnPos);

            float distance;
            if (plane.Raycast(ray, out distance))
            {
                var worldPos = ray.GetPoint(distance);

                return GetTileMapByWorldPosition(worldPos);
            }

            return null;
        }

        public virtual DcMapUnit PickActor(Vector3 scnPos)
        {
            RaycastHit hitInfo;
            // Only colliders on the Actor layer are considered, and the owning unit is found up
            // the hierarchy.
            if (JUtil.RaycastScreen(scnPos, out hitInfo, LayerMask.GetMask("Actor")))
            {
                return hitInfo.transform.GetComponentInParent<DcMapUnit>();
            }

            return null;
        }

        public IEnumerable<DcMapUnit> SearchUnits(Vector3 center, float range)
        {
            return AllUnits.Where(a => a.IsLive && a.InRange(center, range));
        }
        public IEnumerable<DcMapUnit> SearchUnits(Vector3 center, float range, eMapUnitType unitType)
        {
            return AllUnits.Where(a => a.IsLive && a.UnitType == unitType && a.InRange(center, range));
        }
        public DcMapUnit SearchNearestUnit(Vector3 center, float range, eMapUnitType unitType)
        {
            // Among live units of the type within range, returns the one with the smallest
            // Distance to center.
            return AllUnits.Where(a => a.IsLive && a.UnitType == unitType && a.InRange(center, range)).MinBy(a => a.Distance(center));
        }

        public DcMapUnit SearchUnit(Vector3 center, float range, eMapUnitType unitType)
        {
            // First match in list order, not necessarily the nearest.
            return SearchUnits(center, range, unitType).FirstOrDefault();
        }
        public IEnumerable<DcMapUnit> SearchUnits(Vector3 center, float range, eMapUnitType unitType, Vector3 dir, float angle)
        {
            // angle is the cone's full width around dir, measured from the centre.
            return SearchUnits(center, range, unitType).Where(a => Vector3.Angle(dir, a.Position - center) < angle * 0.5f);
        }
        public void DamageToActor(DcMapUnit target, float damage, eDamageType damageType)
        {
            // Null or dead targets are ignored.
            if (null == target || !target.IsLive) return;

            target.OnHit(damageType, damage);
        }
    }

}
