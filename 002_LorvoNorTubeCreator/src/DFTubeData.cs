/*
 * Holds every setting for one generated tube: size, division counts, inside and outside profile
 * curves, bend, twist, shift, gear teeth, rotation, scale, UV set, material and collider options.
 * The constructor always runs Reset, so a new instance starts from fixed defaults rather than
 * zeros or null curves. Get builds an independent copy by creating a fresh instance and copying
 * each field into it.
 */
using UnityEditor;
using UnityEngine;

namespace LorvoNor.TubeCreator
{
    /// <summary>
    /// Marked serializable so Unity can store these public fields, including the AnimationCurve
    /// members, with the object that owns the data.
    /// </summary>
    [System.Serializable]  
    public class DFTubeData
    {
        public DFTubeData()
        {
            Reset();
        }
        /// <summary>
        /// Restores every field to its default and builds new AnimationCurve objects, so curve
        /// edits made before the call are not shared with the new curves.
        /// </summary>
        public void Reset()
        {
            name = string.Empty;
            surface = 255;
            divisionHeight = 20;
            divisionSide = 20;
            heightResolution = 0;
            sideResolution = 0;
            height = 2.0f;
            radius = 0.5f;
            insideHeightMin = 0f;
            insideHeightMax = 1f;
            // The outside curve is a flat 1 across 0..1 and the inside curve a flat 0, so both
            // profiles start out constant.
            outsideCurve = AnimationCurve.Linear(0, 1, 1, 1);
            insideCurve = AnimationCurve.Linear(0, 0, 1, 0);
            useThickness = true;
            thickness = 1f;
            angle = 360f;
            bendAngle = 0f;
            bendDirection = 0f;
            twistAngle = 0f;
            shiftMagnitude = 0f;
            // The shift curve rises linearly from 0 at 0 to 1 at 1.
            shiftCurve = AnimationCurve.Linear(0, 0, 1, 1);
            shiftDirection = 0f;
            gearSurface = 0;
            gearTeeth = 1;
            // Runs from 0.5 at time 0 to 1 at time 0.5, and PingPong mirrors it past the last key.
            // For example, time 0.75 evaluates as time 0.25, giving 0.75.
            gearCurve = AnimationCurve.Linear(0f, 0.5f, 0.5f, 1f);
            gearCurve.postWrapMode = WrapMode.PingPong;
            rotation = new Vector3(0f, 0f, 0f);
            scale = new Vector3(1, 1, 1);
            uvSet = 1;
            materialPath = string.Empty;
            colliderSurface = 0;
            colliderSize = 0;
            colliderThickness = 0.01f;
            colliderUseMeshDivision = true;
            colliderDivisionHeight = 20;
            colliderDivisionSide = 20;
            colliderHeightResolution = 0;
            colliderSideResolution = 0;
            physicMaterialPath = string.Empty;
        }

        /// <summary>
        /// The new instance's constructor has already run Reset, so every field starts at its
        /// default before this instance's values overwrite it.
        /// </summary>
        public DFTubeData Get()
        {
            DFTubeData data = new DFTubeData();
            data.name = this.name;
            data.surface = this.surface;
            data.divisionHeight = this.divisionHeight;
            data.divisionSide = this.divisionSide;
            data.heightResolution = this.heightResolution;
            data.sideResolution = this.sideResolution;
            data.height = this.height;
            data.radius = this.radius;
            data.insideHeightMin = this.insideHeightMin;
            data.insideHeightMax = this.insideHeightMax;
            // The curves go through LorvoNorUtil.CopyCurve rather than a plain assignment. The
            // copy therefore keeps its own curve objects from Reset and never holds a reference to
            // this instance's curves. That includes the gear curve, which still has the PingPong
            // wrap mode that Reset set.
            LorvoNorUtil.CopyCurve(data.outsideCurve, this.outsideCurve);
            LorvoNorUtil.CopyCurve(data.insideCurve, this.insideCurve);
            data.useThickness = this.useThickness;
            data.thickness = this.thickness;
            data.angle = this.angle;
            data.bendAngle = this.bendAngle;
            data.bendDirection = this.bendDirection;
            data.twistAngle = this.twistAngle;
            data.shiftMagnitude = this.shiftMagnitude;
            LorvoNorUtil.CopyCurve(data.shiftCurve, this.shiftCurve);
            data.shiftDirection = this.shiftDirection;
            data.gearSurface = this.gearSurface;
            data.gearTeeth = this.gearTeeth;
            LorvoNorUtil.CopyCurve(data.gearCurve, this.gearCurve);
            // Vector3 is a struct, so assigning it copies the value. Later changes to either
            // instance's rotation or scale do not affect the other.
            data.rotation = this.rotation;
            data.scale = this.scale;
            data.uvSet = this.uvSet;
            data.materialPath = this.materialPath;
            data.colliderSurface = this.colliderSurface;
            data.colliderSize = this.colliderSize;
            data.colliderThickness = this.colliderThickness;
            data.colliderUseMeshDivision = this.colliderUseMeshDivision;
            data.colliderDivisionHeight = this.colliderDivisionHeight;
            data.colliderDivisionSide = this.colliderDivisionSide;
            data.colliderHeightResolution = this.colliderHeightResolution;
            data.colliderSideResolution = this.colliderSideResolution;
            data.physicMaterialPath = this.physicMaterialPath;
            return data;
        }

        public string name;
        public int surface;           // 作成面
        // 分割
        public int divisionHeight;
        public int divisionSide;
        // 円柱の高さ、半径、厚さ
        public int heightResolution;
        public int sideResolution;
        public float height;
        public float radius;
        public float insideHeightMin;
        public float insideHeightMax;
        public AnimationCurve outsideCurve;
        public AnimationCurve insideCurve;
        public bool useThickness;
        public float thickness;
        // 形状変更
        public float angle;
        public float bendAngle;
        public float bendDirection;
        public float twistAngle;
        public float shiftMagnitude;
        public AnimationCurve shiftCurve;
        public float shiftDirection;
        // 歯車設定
        public int gearSurface;
        public int gearTeeth;
        public AnimationCurve gearCurve;
        // ローテーション、スケール
        public Vector3 rotation;
        public Vector3 scale;
        // UV設定
        public int uvSet;
        // マテリアル設定
        public string materialPath;
        // コライダー設定
        public int colliderSurface;
        public int colliderSize;
        public float colliderThickness;
        public bool colliderUseMeshDivision;
        public int colliderDivisionHeight;
        public int colliderDivisionSide;
        public int colliderHeightResolution;
        public int colliderSideResolution;
        public string physicMaterialPath;
    }
}
