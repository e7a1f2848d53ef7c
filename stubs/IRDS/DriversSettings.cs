// Stand-in for iRDS's DriversSettings: one AI skill level, the range (Min..Max) that IRDSPlaceCars draws each AI driver's parameters from; defaults are the AI's own defaults.
using UnityEngine;

namespace IRDS.Game
{
    [System.Serializable]
    public class DriversSettings
    {
        public float AggressivenessOnBrakeMin = 1.2f, AggressivenessOnBrakeMax = 1.2f;
        public float speedSteeringFactorMin = 3.5f, speedSteeringFactorMax = 3.5f;
        public float LOOKAHEAD_FACTORMin = 0.33f, LOOKAHEAD_FACTORMax = 0.33f;
        public float CorneringSpeedFactorMin = 0.85f, CorneringSpeedFactorMax = 0.85f;
        public float maxDriftAngleMin = 0.00001f, maxDriftAngleMax = 0.00001f;
        public float steeringDriftFactorMin = 0.5f, steeringDriftFactorMax = 0.5f;
        public float sideAvoidingFactorMin = 0.33f, sideAvoidingFactorMax = 0.33f;
        public float collisionSideFactorMin = 0.33f, collisionSideFactorMax = 0.33f;
        public float overtakeFactorMin = 0.33f, overtakeFactorMax = 0.33f;
        public float humanErrorMin = 0.05f, humanErrorMax = 0.05f;
        public float overtakeSpeedDiferenceMin = 1f, overtakeSpeedDiferenceMax = 1f;
        public float overtakeOffsetIncrementMaxMin = 0.03f, overtakeOffsetIncrementMaxMax = 0.03f;
        public float overtakeOffsetIncrementMinMin = 0.005f, overtakeOffsetIncrementMinMax = 0.005f;
        public float shifFactorMin = 0.4f, shifFactorMax = 0.4f;
        public float shiftUpFactorMin = 0.95f, shiftUpFactorMax = 0.95f;
        public float tyrechangePorcentageMin = 0.5f, tyrechangePorcentageMax = 0.5f;
        public float fuelloadPorcentageMin = 0.5f, fuelloadPorcentageMax = 0.5f;
        public float FullAccelMaringMin = 2f, FullAccelMaringMax = 2f;
        public float frontCollDistMin = 300f, frontCollDistMax = 300f;
        public float backCollDistMin = 50f, backCollDistMax = 50f;
        public float sideMarginMin = 1.5f, sideMarginMax = 1.5f;
        public float heightMarginMin = 5f, heightMarginMax = 5f;
        public float LENGTH_MARGINMin = 2f, LENGTH_MARGINMax = 2f;
        public float SIDE_MARGINMin = 1f, SIDE_MARGINMax = 1f;
        public float driftingThrotleFactorMin = 0.5f, driftingThrotleFactorMax = 0.5f;
        public float backToLineIncrementMin = 0.01f, backToLineIncrementMax = 0.01f;
        public float offTrackThrottleMulpilierMin = 1f, offTrackThrottleMulpilierMax = 1f;
        public float jumpThrottleMulpilierMin = 1f, jumpThrottleMulpilierMax = 1f;
        public float jumpThrottleTimeMin = 0.5f, jumpThrottleTimeMax = 0.5f;
        public float trgtDistFromPlayerMin = 15f, trgtDistFromPlayerMax = 15f;
        public float trgtDistPlayerThresholdMin = 25f, trgtDistPlayerThresholdMax = 25f;
        public float maxAgressOnBrkDACMin = 1f, maxAgressOnBrkDACMax = 1f;
        public float minAgressOnBrkDACMin = 0.5f, minAgressOnBrkDACMax = 0.5f;
        public float maxCornerSpdFctrDACMin = 2f, maxCornerSpdFctrDACMax = 2f;
        public float minCornerSpdFctrDACMin = 1f, minCornerSpdFctrDACMax = 1f;
        public float LookAheadConst = 10f;

        // IRDS.AI.IRDSCarControllerAI.SubTrackChooseModes (an enum of the game's AI class, so held late-bound).
        public dynamic subTrackChoosedMode = IRDSGameTypes.EnumValue("IRDS.AI.IRDSCarControllerAI+SubTrackChooseModes", "Fastest");
    }
}
