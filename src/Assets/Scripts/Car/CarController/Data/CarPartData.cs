/*
 * Holds the physics values for one named car part. GetEmptyElement returns an entry with an empty
 * name and every number set to zero.
 */
namespace Crashers
{   
    public class CarPartData
    {
        public string PartName;
        public float BreakForce;
        public float RigidBodyMass;
        public float RigidBodyAngularDrag;

        public static CarPartData GetEmptyElement()
        {
            var emptyElement = new CarPartData();
            emptyElement.PartName = string.Empty;
            emptyElement.BreakForce = 0;
            emptyElement.RigidBodyMass = 0;
            emptyElement.RigidBodyAngularDrag = 0;
            return emptyElement;
        }
    }
}
