/*
 * Models a detachable car part that breaks under force. While the part is active, AddForce adds to
 * the stored force and ApplyForce replaces it. When that force crosses BreakForce, the part gets a
 * light moving rigidbody, is unparented and has its colliders enabled. Its first collision with
 * the ground object then plays a sound chosen by part type. Enable must be called with the car's
 * rigidbody before any force counts.
 */
namespace Crashers
{
    using UnityEngine;
    using System.Collections.Generic;
    using Zenject;
    using Happy.Feedback_;

    public class CarPart : ResetableTransform
    {
        private const string GROUND_NAME = "TestTrack";
        private const string LOG_TAG = "CarPart";

        private bool DEBUG = false;

        public Rigidbody ControlledRigidBody;
        /// <summary>
        /// This is the threshold for the stored force; the part counts as broken once the force is
        /// at or above this value.
        /// </summary>
        public float BreakForce = 100;

        /// <summary>
        /// This collider will be used to rough calculate the center point of the part
        /// </summary>
        public BoxCollider OuterBounds;

        /// <summary>
        /// List of colliders connected with this Carpart
        /// they will get enabled for crashing, when the part is loose and removed from the body.
        /// </summary>
        public List<Collider> ConnectedCollider;

        public string Type;
        /// <summary>
        /// Parses Type by enum name, so Type must be empty or exactly match a CarPartType member.
        /// Any other text, including null, makes Enum.Parse throw.
        /// </summary>
        public CarPartType CarPartType
        {
            get
            {
                if (this.Type == string.Empty) { return CarPartType.None; }
                return (CarPartType)System.Enum.Parse(typeof(CarPartType), this.Type);
            }
        }

        public Vector3 Center
        {
            get
            {
                if (this.OuterBounds == null)
                {
                    Debug.LogError("OuterBounds of Object: " + this.gameObject.name + " not set");
                }

                return this.transform.TransformPoint(this.OuterBounds.center);
            }
        }

        /// <summary>
        /// Active gates all force input. It is set only by Enable and cleared by Disable and
        /// ResetClassMember.
        /// </summary>
        private bool Active = false;
        private float _appliedForce = 0;
        public float AppliedForce
        {
            get
            {
                return this._appliedForce;
            }
        }

        private Rigidbody ParentRigidBody;

        /// <summary>
        /// Filled by Zenject field injection and used only to play the ground hit sound.
        /// </summary>
        [Inject]
        private IAudioController AudioController;

        /// <summary>
        /// A static switch shared by every CarPart; when it is false, no part plays a ground hit
        /// sound.
        /// </summary>
        public static bool CarPartsPlaySoundOnGroundHit = true;
        /// <summary>
        /// Lets the ground sound play once until the next ResetElement clears it.
        /// </summary>
        private bool GroundWasHitBefore = false;
        private Dictionary<CarPartType, List<AudioItems>> GroundCollisionSoundMapping;

        public bool IsBroken
        {
            get
            {
                return this._appliedForce >= this.BreakForce;
            }
        }

        /// <summary>
        /// This leaves the parent rigidbody reference and the ground flag untouched.
        /// </summary>
        public void Disable()
        {
            this.Active = false;
            this.ControlledRigidBody.isKinematic = true;
            this.ControlledRigidBody.velocity = Vector3.zero;
            this.ControlledRigidBody.angularVelocity = Vector3.zero;
            this._appliedForce = 0;

            foreach (var coll in this.ConnectedCollider)
            {
                coll.enabled = false;
            }
        }

        /// <summary>
        /// With BreakForce 100, AddForce(60) then AddForce(50) gives 110, and since the old value
        /// 60 was below 100 the part breaks. A further AddForce(10) finds an old value of 110 and
        /// does nothing more.
        /// </summary>
        public void AddForce(float force)
        {
            if (this.Active == false)
            {
                return;
            }

            float oldForce = this._appliedForce;
            this._appliedForce += force;
            this.BreakIfNowBroken(oldForce);
        }

        /// <summary>
        /// This overwrites rather than adds. On a fresh part, ApplyForce(30) then ApplyForce(120)
        /// breaks once. A value that drops below BreakForce and rises again calls BreakCarPart
        /// again.
        /// </summary>
        public void ApplyForce(float force)
        {
            if (this.Active == false)
            {
                return;
            }

            float oldForce = this._appliedForce;
            this._appliedForce = force;
            this.BreakIfNowBroken(oldForce);
        }

        private void BreakIfNowBroken(float oldForce)
        {
            if (this.Active && this.IsJustBroken(oldForce))
            {
                this.BreakCarPart();
            }
        }

        /// <summary>
        /// True only on the call that crosses the threshold, so one continuous rise breaks the part
        /// once.
        /// </summary>
        private bool IsJustBroken(float oldForce)
        {
            return oldForce < this.BreakForce && this.IsBroken;
        }

        /// <summary>
        /// After Disable or a reset the stored force is 0, so the broken check here fires only when
        /// BreakForce is 0 or less.
        /// </summary>
        public virtual void Enable(Rigidbody parent)
        {
            this.ParentRigidBody = parent;
            this.LoadSoundMapping();
            this.Active = true;
            if (this.IsBroken)
            {
                this.BreakCarPart();
            }
        }

        public virtual void BreakCarPart()
        {
            this.EnableRigidBody();
            this.DetachFromParent();
            this.EnableCollider();
        }

        private void DetachFromParent()
        {
            this.transform.SetParent(null);
        }

        private void EnableCollider()
        {
            foreach (var col in this.ConnectedCollider)
            {
                col.enabled = true;
            }
        }

        /// <summary>
        /// Mass is set to 0.01 whatever the scene value was. The car body's current velocities are
        /// copied so the part leaves with the car's motion, which requires ParentRigidBody to have
        /// been set by Enable.
        /// </summary>
        private void EnableRigidBody()
        {
            this.ControlledRigidBody.mass = 0.01f;
            this.ControlledRigidBody.isKinematic = false;
            this.ControlledRigidBody.useGravity = true;
            this.ControlledRigidBody.velocity = this.ParentRigidBody.velocity;
            this.ControlledRigidBody.angularVelocity = this.ParentRigidBody.angularVelocity;
        }

        /// <summary>
        /// Clearing the flag lets the part play its ground sound again after it next breaks.
        /// </summary>
        public override void ResetElement()
        {
            this.DisableRigidBody();
            this.GroundWasHitBefore = false;
            base.ResetElement();
        }

        private void DisableRigidBody()
        {
            // Gravity is turned off together with kinematic mode, while Disable sets only
            // kinematic mode.
            this.ControlledRigidBody.mass = 0.01f;
            this.ControlledRigidBody.isKinematic = true;
            this.ControlledRigidBody.useGravity = false;
            this.ControlledRigidBody.velocity = Vector3.zero;
            this.ControlledRigidBody.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// Clearing ParentRigidBody means Enable must be called again before the part can break.
        /// </summary>
        protected override void ResetClassMember()
        {
            this.Active = false;
            this._appliedForce = 0;
            this.ParentRigidBody = null;
            base.ResetClassMember();
        }

        private void OnCollisionEnter(Collision collision)
        {
            // The collider's object name must equal GROUND_NAME exactly; only the first such hit
            // after a reset plays a sound.
            if (collision.collider.name.Equals(GROUND_NAME) && !this.GroundWasHitBefore)
            {
                this.GroundWasHitBefore = true;
                this.PlayGtroundHitSound();
            }
        }

        private void LoadSoundMapping()
        {
            // The map is rebuilt on every Enable. Each list holds the sounds handed to the audio
            // controller for that part type.
            this.GroundCollisionSoundMapping = new Dictionary<CarPartType, List<AudioItems>>();

            var lightPartSoundlist = new List<AudioItems>();
            lightPartSoundlist.Add(AudioItems.Second_Impact_Car_Part_light1);
            lightPartSoundlist.Add(AudioItems.Second_Impact_Car_Part_light2);
            this.GroundCollisionSoundMapping[CarPartType.Light] = lightPartSoundlist;
            
            var heavyPartSoundlist = new List<AudioItems>();
            heavyPartSoundlist.Add(AudioItems.Second_Impact_Car_Part_heavy1);
            heavyPartSoundlist.Add(AudioItems.Second_Impact_Car_Part_heavy2);
            this.GroundCollisionSoundMapping[CarPartType.Heavy] = heavyPartSoundlist;

            var bumperSoundlist = new List<AudioItems>();
            bumperSoundlist.Add(AudioItems.Second_Impact_Car_Bumper);
            this.GroundCollisionSoundMapping[CarPartType.Bumper] = bumperSoundlist;

            var windowSoundlist = new List<AudioItems>();
            windowSoundlist.Add(AudioItems.Second_Impact_Window);
            this.GroundCollisionSoundMapping[CarPartType.Window] = windowSoundlist;

            var doorSoundlist = new List<AudioItems>();
            doorSoundlist.Add(AudioItems.Second_Impact_Car_Door_1);
            doorSoundlist.Add(AudioItems.Second_Impact_Car_Door_2);
            this.GroundCollisionSoundMapping[CarPartType.Door] = doorSoundlist;

            var plasticSoundlist = new List<AudioItems>();
            plasticSoundlist.Add(AudioItems.Second_Impact_Plastic);
            this.GroundCollisionSoundMapping[CarPartType.Plastic] = plasticSoundlist;

            var smallPlasticSoundlist = new List<AudioItems>();
            smallPlasticSoundlist.Add(AudioItems.Second_Impact_LightsPlastic);
            this.GroundCollisionSoundMapping[CarPartType.SmallPlastic] = smallPlasticSoundlist;

            var bladeSoundlist = new List<AudioItems>();
            bladeSoundlist.Add(AudioItems.Second_Impact_Blade);
            this.GroundCollisionSoundMapping[CarPartType.Blade] = bladeSoundlist;

            var wheelSoundlist = new List<AudioItems>();
            wheelSoundlist.Add(AudioItems.Second_Impact_Car_Wheel);
            this.GroundCollisionSoundMapping[CarPartType.Wheel] = wheelSoundlist;

            var heavyMetalSoundlist = new List<AudioItems>();
            heavyMetalSoundlist.Add(AudioItems.Second_Impact_HeavyMetal);
            this.GroundCollisionSoundMapping[CarPartType.Heavy] = heavyMetalSoundlist;

            var lightMetalSoundlist = new List<AudioItems>();
            lightMetalSoundlist.Add(AudioItems.Second_Impact_LightMetal);
            this.GroundCollisionSoundMapping[CarPartType.Heavy] = lightMetalSoundlist;
        }

        private void PlayGtroundHitSound()
        {
            if (DEBUG)
            {
                Debug.Log("CarPart hit the ground: " + this.gameObject.name);
            }

            // This is checked after the debug log, so that log still appears when sounds are
            // turned off globally.
            if (CarPart.CarPartsPlaySoundOnGroundHit == false) { return; }

            // Part types without an entry, including None for an empty Type, only log a warning.
            if (this.GroundCollisionSoundMapping.ContainsKey(this.CarPartType))
            {
                var soundList = this.GroundCollisionSoundMapping[this.CarPartType];
                this.AudioController.PlayRandomSound(soundList.ToArray(), this.transform);
            }
            else
            {
                Feedback.Warning(LOG_TAG, "No SoundItemList found for CarPartType: " + this.Type);
            }
        }
    }
}
