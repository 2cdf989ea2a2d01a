/*
 * A serializable float interval with public Start and End. Length, the absolute difference, is
 * left out of JSON.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Happy.Types{

    [Serializable]
    public struct Range {
        public Range(float start, float end){
            Start = start;
            End = end;
        }

        public float Start;
        public float End;

        [JsonIgnore]
        public float Length => Mathf.Abs(Start - End);

        public bool Covers(float value){
            // Both ends are inclusive, and it only works when Start ≤ End: Range(5,1).Covers(3) is
            // false.
            return (value >= Start && value <= End)?true:false;
        }

        public override string ToString(){
            return String.Format("Start: {0}, End: {1}, Length: {2}", Start, End, Length);
        }
    }

}
