/*
 * At start, merges every child skinned mesh into one SkinnedMeshRenderer on this object and
 * destroys the child objects. Bone weights are shifted so their indices point into one combined
 * bone list. Each mesh's main texture is packed into one atlas, and the combined UVs are remapped
 * into that mesh's atlas rectangle before bones, weights and bind poses are set.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinnedMeshCombiner : MonoBehaviour
{
    void Start()
    {
        // get mesh and bone arrays
        SkinnedMeshRenderer[] meshes = GetComponentsInChildren<SkinnedMeshRenderer>();

        List<Transform> bones = new List<Transform>();
        List<BoneWeight> weights = new List<BoneWeight>();
        List<CombineInstance> combine = new List<CombineInstance>();
        List<Texture2D> textures = new List<Texture2D>();

        // compile number of submeshes
        int numSub = 0;
        foreach (SkinnedMeshRenderer smr in meshes)
        {
            numSub += smr.sharedMesh.subMeshCount;
        }
        int[] meshIndices = new int[numSub];

        CombineInstance ci;
        int boneOffset = 0;

        for (int m = 0; m < meshes.Length; m++)
        {
            var smr = meshes[m];
            var mesh = smr.sharedMesh;
            BoneWeight[] meshBoneweight = mesh.boneWeights;

            // copy bone weight from the skinmesh renders to a new list
            foreach (BoneWeight weight in meshBoneweight)
            {
                BoneWeight bw = weight;
                // Bone indices are local to each mesh's own bones array; adding the bones already
                // collected, e.g. 20 from earlier meshes, makes index 3 point at 23 in the merged
                // list.
                bw.boneIndex0 += boneOffset;
                bw.boneIndex1 += boneOffset;
                bw.boneIndex2 += boneOffset;
                bw.boneIndex3 += boneOffset;

                weights.Add(bw);
            }

            boneOffset += smr.bones.Length;


            // collect bones from the skinmesh renders
            foreach (Transform bone in smr.bones)
                bones.Add(bone);

            if (smr.material.mainTexture != null)
            {
                var _graphic = smr.GetComponent<Renderer>();
                Texture2D texture = _graphic.material.mainTexture as Texture2D;
                textures.Add(texture);
            }
            else
                textures.Add(Texture2D.whiteTexture);
            
            ci = new CombineInstance();
            ci.mesh = smr.sharedMesh; // This needs to be the skinnedMesh we want to combine
            // Indexed by mesh, so each entry holds one mesh's vertex count; the UV loop uses these
            // counts to find where each mesh's vertices begin.
            meshIndices[m] = ci.mesh.vertexCount;

            // Puts the child's vertices into this object's local space so the combined mesh keeps
            // them where they were.
            ci.transform = transform.worldToLocalMatrix * smr.transform.localToWorldMatrix;

            combine.Add(ci);
            Destroy (smr.gameObject);
        }

        Matrix4x4[] bindPoses = new Matrix4x4[bones.Count];

        for (int i = 0; i < bones.Count; i++)
        {
            // Each bind pose is taken relative to this object's space, matching the transform used
            // for the combined vertices.
            bindPoses[i] = bones[i].worldToLocalMatrix * transform.localToWorldMatrix;
        }

        SkinnedMeshRenderer smr1 = gameObject.AddComponent<SkinnedMeshRenderer>();
        smr1.sharedMesh = new Mesh();
        smr1.sharedMesh.CombineMeshes(combine.ToArray(), true, true);

        Texture2D output = new Texture2D(128, 128);
        Rect[] uvs = output.PackTextures(textures.ToArray(), 0);

        Vector2[] uv1 = smr1.sharedMesh.uv;
        Vector2[] uv = new Vector2[uv1.Length];

        int uInt = 0;
        int zInt = 0;
        for (var i = 0; i < uv.Length; i++)
        {
            // Walks the vertices in mesh order. With counts 100 and 50, vertices 0 to 99 use
            // rectangle 0, and at vertex 100 zInt becomes 100 and uInt becomes 1.
            if (i >= meshIndices[uInt] + zInt)
            {
                zInt += meshIndices[uInt];
                uInt += 1;

            }
            uv[i].x = Mathf.Lerp(uvs[uInt].xMin, uvs[uInt].xMax, uv1[i].x);
            uv[i].y = Mathf.Lerp(uvs[uInt].yMin, uvs[uInt].yMax, uv1[i].y);
        }

        Material newMat = new Material(Shader.Find("Diffuse"));
        newMat.mainTexture = output;
        smr1.sharedMesh.uv = uv;
        smr1.sharedMaterial = newMat;
        smr1.bones = bones.ToArray();
        smr1.sharedMesh.boneWeights = weights.ToArray();
        smr1.sharedMesh.bindposes = bindPoses;
        smr1.sharedMesh.RecalculateBounds();
    }

}
