/*
 * Deforms a target mesh where other rigidbodies hit it. Awake merges nearby vertices into nodes,
 * each backed by a sphere collider placed as a child of the target; collisions with enough
 * momentum push a node's collider along the relative velocity and copy its new local position into
 * the node. FixedUpdate then rebuilds every vertex from its node's offset. The node list and the
 * collider-to-node map are built once in Awake and are then read by the collision handlers and the
 * mesh update.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshCrumpler : MonoBehaviour
{
    /// <summary>
    /// Vertices closer than this share one node, and it is also the radius of each node's collider.
    /// </summary>
    const float nodeThreshold = 0.3f;

    public GameObject _target;
    public PhysicMaterial _physicsMaterial;

    MeshRenderer m_meshRenderer;
    MeshFilter m_meshFilter;
    Mesh m_originalMesh;
    Mesh m_mesh;
    GameObject m_colliderParent;

    /// <summary>
    /// Half of the largest bounds.max component; for example, bounds.max of (2, 1, 4) gives max(1,
    /// max(0.5, 2)) = 2.
    /// </summary>
    float maxDisplacement;
    
    List<MeshNode> m_nodes = new List<MeshNode>();
    Dictionary<SphereCollider, MeshNode> m_nodeMap = new Dictionary<SphereCollider, MeshNode>();

    /// <summary>
    /// Rest-pose vertices. UpdateMesh adds each node's offset to these rather than to the current
    /// vertices, so offsets do not pile up from one step to the next.
    /// </summary>
    Vector3[] m_originalVertices;

    float momentumThreshold = 1000f;

    void Awake()
    {
        m_meshFilter = _target.GetComponent<MeshFilter>();
        m_originalMesh = m_meshFilter.sharedMesh;
        m_originalVertices = m_originalMesh.vertices;
        // Reading .mesh gives this filter its own instance to edit, so the shared mesh asset keeps
        // its rest pose.
        m_mesh = m_meshFilter.mesh;

        for (int i = 0; i < m_originalVertices.Length; i ++)
        {
            // Grouping is greedy: a vertex joins the first node within nodeThreshold of that
            // node's position, so the resulting nodes depend on vertex order.
            MeshNode node = GetSimilarNode(m_originalVertices[i]);
            if (node == null)
            {
                node = new MeshNode();
                m_nodes.Add(node);
                node.Position = m_originalVertices[i];
                node.OriginalPosition = node.Position;
            }

            node.AffectedVertices.Add(i);
        }

        for (int i = 0; i < m_nodes.Count; i++)
        {
            GameObject nodeGo = new GameObject("Node " + i);
            nodeGo.transform.parent = _target.transform;
            nodeGo.transform.localPosition = m_nodes[i].Position;
            nodeGo.transform.localRotation = Quaternion.identity;
            SphereCollider collider = nodeGo.AddComponent<SphereCollider>();
            collider.radius = nodeThreshold;
            collider.sharedMaterial = _physicsMaterial;
            m_nodeMap[collider] = m_nodes[i];
        }

        Bounds bounds = m_mesh.bounds;
        maxDisplacement = Mathf.Max(
            bounds.max.x * 0.5f,
            Mathf.Max(
            bounds.max.y * 0.5f,
            bounds.max.z * 0.5f
            )
        );
    }

    MeshNode GetSimilarNode(Vector3 pos)
    {
        foreach (var item in m_nodes)
        {
            if ((item.Position - pos).magnitude < nodeThreshold)
            {
                return item;
            }
        }

        return null;
    }

    void UpdateMesh()
    {
        var vertices = m_mesh.vertices;
        for (int i = 0; i < m_nodes.Count; i++)
        {
            var node = m_nodes[i];
            for (int j = 0; j < node.AffectedVertices.Count; j ++)
            {
                int vertexIndex = node.AffectedVertices[j];
                var deltaPos = node.Position - node.OriginalPosition;
                vertices[vertexIndex] = m_originalVertices[vertexIndex] + deltaPos;
            }
        }
        m_mesh.vertices = vertices;
        m_mesh.RecalculateNormals();
    }
	
    void OnCollisionEnter(Collision collision)
    {
        ResolveCollision(collision);
    }

    void OnCollisionStay(Collision collision)
    {
        ResolveCollision(collision);
    }

    void ResolveCollision(Collision collision)
    {
        int numContacts = collision.contacts.Length;
        var contacts = collision.contacts;
        var relativeVel = collision.relativeVelocity;

        for (int i = 0; i < numContacts; i ++)
        {
            var contact = contacts[i];
            var thisCollider = contact.thisCollider;
            var otherCollider = contact.otherCollider;
            var otherRigidBody = otherCollider.attachedRigidbody;

            if (thisCollider is SphereCollider && otherRigidBody != null)
            {
                var node = m_nodeMap[thisCollider as SphereCollider];
                var momentum = relativeVel * otherRigidBody.mass;
                // Example: a relative speed of 5 against a 300 kg body gives momentum 1500, which
                // passes the 1000 threshold.
                if (momentum.magnitude >= momentumThreshold)
                {
                    thisCollider.transform.position += relativeVel * 0.01f;
                    // A node already past maxDisplacement has its collider snapped back to the
                    // stored node position, which stops further deformation there; otherwise the
                    // node takes the collider's moved position.
                    if ((node.Position - node.OriginalPosition).magnitude > maxDisplacement)
                    {
                        thisCollider.transform.localPosition = node.Position;
                    }
                    else
                    {
                        node.Position = thisCollider.transform.localPosition;
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {
        UpdateMesh();
    }

    class MeshNode
    {
        public Vector3 Position;
        public Vector3 OriginalPosition;
        public List<int> AffectedVertices = new List<int>();
    }
}
