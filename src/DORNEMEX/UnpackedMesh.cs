using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;

namespace DORNEMEX {

/// <summary>
/// Each per-vertex list is either empty, meaning the attribute is absent, or holds exactly one
/// entry per position. uvs always has MAX_UV_CHANNELS lists, and indices holds one index list per
/// submesh. restPose and bones run in parallel, and the bone indices in boneWeights point into
/// both.
/// </summary>
public class UnpackedMesh {
	public const int MAX_UV_CHANNELS = 4;

	public List<Vector3> positions;
	public List<Vector3> normals;
	public List<Vector4> tangents;
	public List<Color32> colors;
	public List<Vector4>[] uvs;
	public List<BoneWeight> boneWeights;
	public List<BlendShape> blendShapes;
	public List<List<int>> indices;

	public List<Matrix4x4> restPose;
	public List<Transform> bones;

	/// <summary>
	/// Private, so Empty or FromMesh is the only way to get one, and every list is non-null.
	/// </summary>
	UnpackedMesh() {}

	//--------------------------------------------------------------------------

	public static UnpackedMesh Empty()
	{
		UnpackedMesh result = new UnpackedMesh();

		result.positions = new List<Vector3>();
		result.normals = new List<Vector3>();
		result.tangents = new List<Vector4>();
		result.colors = new List<Color32>();
		result.uvs = new List<Vector4>[MAX_UV_CHANNELS];
		for (int u = 0; u < result.uvs.Length; u++) {
			result.uvs[u] = new List<Vector4>();
		}
		result.boneWeights = new List<BoneWeight>();
		result.blendShapes = new List<BlendShape>();
		result.indices = new List<List<int>>();
		result.restPose = new List<Matrix4x4>();
		result.bones = new List<Transform>();

		return result;
	}

	/// <summary>
	/// The result has independent copies of every attribute. Blend shape frames are stored as full
	/// per-vertex delta lists.
	/// </summary>
	public static UnpackedMesh FromMesh(Mesh m, Transform[] bones = null)
	{
		UnpackedMesh result = Empty();

		// Core mesh attributes
		m.GetVertices(result.positions);
		m.GetNormals(result.normals);
		m.GetTangents(result.tangents);
		m.GetColors(result.colors);
		for (int u = 0; u < result.uvs.Length; u++) {
			m.GetUVs(u, result.uvs[u]);
		}

		// Bones
		Matrix4x4[] bindposes = m.bindposes;
		// A null bones argument becomes an array of null transforms, sized so that bones stays as
		// long as restPose.
		if (bones == null) {
			bones = new Transform[bindposes.Length];
		}
		result.restPose.AddRange(m.bindposes);
		result.bones.AddRange(bones);
		m.GetBoneWeights(result.boneWeights);

		// Morph targets
		int num_verts = m.vertexCount;
		for (int bsi = 0; bsi < m.blendShapeCount; bsi++) {
			BlendShape bs = new BlendShape();
			bs.name = m.GetBlendShapeName(bsi);
			bs.frames = new List<BlendShapeFrame>();
			int num_frames = m.GetBlendShapeFrameCount(bsi);
			for (int f = 0; f < num_frames; f++) {
				BlendShapeFrame frame = new BlendShapeFrame();
				// These arrays must be vertexCount long for GetBlendShapeFrameVertices to fill
				// them.
				Vector3[] pos  = new Vector3[num_verts];
				Vector3[] norm = new Vector3[num_verts];
				Vector3[] tang = new Vector3[num_verts];
				float weight = m.GetBlendShapeFrameWeight(bsi, f);
				m.GetBlendShapeFrameVertices(bsi, f, pos, norm, tang);

				frame.weight = weight;
				frame.deltaPositions = new List<Vector3>(pos);
				frame.deltaNormals = new List<Vector3>(norm);
				frame.deltaTangents = new List<Vector3>(tang);

				bs.frames.Add(frame);
			}
			result.blendShapes.Add(bs);
		}

		// Triangles
		for (int smi = 0; smi < m.subMeshCount; smi++) {
			List<int> submesh_indices = new List<int>();
			m.GetIndices(submesh_indices, smi);
			result.indices.Add(submesh_indices);
		}

		return result;
	}

	// Converts a rigid-body mesh into a single-bone skeleton skinned mesh. By
	// design, this will undo any rigid-body transformations done on the root,
	// so check tranform.worldToLocalMatrix to see what some transformer on
	// the root mesh object has been.
	public void ConvertToSkeletalMesh(Transform root)
	{
		// Bind pose is the root's current worldToLocal, so bone times restPose is identity at the
		// root's pose right now.
		restPose.Add(root.worldToLocalMatrix);
		bones.Add(root);

		int num_verts = positions.Count;
		// Grows capacity once so the per-vertex Adds below don't reallocate.
		boneWeights.Capacity = DORNEMEXMath.iMax(boneWeights.Capacity, num_verts);
		BoneWeight single_bone_weight = new BoneWeight();
		single_bone_weight.weight0 = 1.0f;
		for (int i = 0; i < num_verts; i++) {
			boneWeights.Add(single_bone_weight);
		}
	}

	// This "Bakes" the bone positions in, so that the mesh has no rigid body
	// transforms on it. It will, additionally, remove the bone information.
	// This is useful for statically combining different meshes which were
	// skinned to different bones.
	//
	// Essentially, we're solving the implicit equation:
	//   mesh_tforn * v = bones[i] * restPose[i] * w_i * v
	// Where v is a point in local space, and w_i is the i'th skin weight.
	// When we've found this mesh_tforn, we may apply the inverse of it and
	// reduce the mesh to an "Identity" skeleton -- in essence, we're putting
	// all points into "world space," but the points in world space may be
	// occupying different locations than when they used to be in.
	//
	// Note that this does not take into account the root object's rigid body
	// transform, so that must be done by the user.
	static float get_bone_weight(BoneWeight weight, int idx)
	{
		switch (idx) {
		case 0: return weight.weight0;
		case 1: return weight.weight1;
		case 2: return weight.weight2;
		case 3: return weight.weight3;
		}
		// A slot outside 0..3 weighs zero, so it adds nothing to the blend.
		return 0.0f;
	}
	static int get_bone_index(BoneWeight weight, int idx)
	{
		switch (idx) {
		case 0: return weight.boneIndex0;
		case 1: return weight.boneIndex1;
		case 2: return weight.boneIndex2;
		case 3: return weight.boneIndex3;
		}
		// Pairs with the zero weight above, so index 0 here is never effectively used.
		return 0;
	}
	public void BakeBonePositions()
	{
		// Note that the transform is listed as localToWorldMatrix * restPose,
		// which isn't right! Doing this might actually screw over a blendshape,
		// but for now we assume it will work.
		Matrix4x4[] tforms = new Matrix4x4[restPose.Count];
		Matrix4x4[] normal_xforms = new Matrix4x4[restPose.Count];
		for (int bone = 0; bone < restPose.Count; bone++) {
			// Maps a rest-space vertex into the bone's current world placement.
			Matrix4x4 tform = bones[bone].localToWorldMatrix * restPose[bone];
			tforms[bone] = tform;
			// Normals and tangents use the inverse transpose, so they stay perpendicular under
			// non-uniform scale.
			normal_xforms[bone] = tform.inverse.transpose;
		}

		bool has_normals = normals.Count > 0;
		bool has_tangents = tangents.Count > 0;

		for (int v = 0; v < positions.Count; v++) {
			Vector3 p = positions[v];
			// These defaults only feed the math. Absent normals and tangents are never written
			// back.
			Vector3 n = has_normals ? normals[v] : Vector3.up;
			Vector3 t = has_tangents ? (Vector3)tangents[v] : Vector3.zero;
			float tan_w = has_tangents ? tangents[v].w : 0.0f;

			Vector3 xformed_pos = Vector3.zero;
			Vector3 xformed_norm = Vector3.zero;
			Vector3 xformed_tan = Vector3.zero;

			BoneWeight w = boneWeights[v];
			for (int i = 0; i < 4; i++) {
				int bone_idx = get_bone_index(w, i);
				float bone_weight = get_bone_weight(w, i);
				// Weighted blend of each bone's result. If bone A puts p at (2,0,0) and bone B at
				// (6,0,0), weights 0.75 and 0.25 give (3,0,0).
				xformed_pos  += bone_weight * tforms[bone_idx].MultiplyPoint3x4(p);
				xformed_norm += bone_weight * normal_xforms[bone_idx].MultiplyVector(n).normalized;
				xformed_tan  += bone_weight * normal_xforms[bone_idx].MultiplyVector(t).normalized;
			}

			positions[v] = xformed_pos;
			if (has_normals)  normals[v]  = xformed_norm.normalized;
			if (has_tangents) {
				Vector4 new_tan = xformed_tan.normalized;
				// Handedness in w is carried over, not transformed.
				new_tan.w = tan_w;
				tangents[v] = new_tan;
			}
		}

		// Rest poses now invert the current bone transforms, so drawing with the same bones leaves
		// the baked positions where they are.
		restPose.Clear();
		for (int bone = 0; bone < bones.Count; bone++) {
			restPose.Add(bones[bone].worldToLocalMatrix);
		}
	}

	//--------------------------------------------------------------------------

	public Mesh ToMesh()
	{
		// Vertices go in first because Unity checks every other attribute and the indices against
		// the vertex count.
		Mesh result = new Mesh();

		result.SetVertices(positions);
		result.SetNormals(normals);
		result.SetTangents(tangents);
		result.SetColors(colors);

		for (int u = 0; u < uvs.Length; u++) {
			result.SetUVs(u, uvs[u]);
		}

		result.bindposes = restPose.ToArray();
		result.boneWeights = boneWeights.ToArray();

		for (int bsi = 0; bsi < blendShapes.Count; bsi++) {
			BlendShape bs = blendShapes[bsi];
			for (int f = 0; f < bs.frames.Count; f++) {
				BlendShapeFrame frame = bs.frames[f];
				Vector3[] delta_pos  = frame.deltaPositions.ToArray();
				Vector3[] delta_norm = frame.deltaNormals.ToArray();
				Vector3[] delta_tang = frame.deltaTangents.ToArray();
				result.AddBlendShapeFrame(bs.name, frame.weight, delta_pos, delta_norm, delta_tang);
			}
		}

		// 16-bit indices reach 65535 at most, so larger meshes need 32-bit. This must be set
		// before SetIndices.
		result.indexFormat = (positions.Count > 65535) ? IndexFormat.UInt32 : IndexFormat.UInt16;
		// Must be set before SetIndices can address each submesh.
		result.subMeshCount = indices.Count;

		for (int smi = 0; smi < indices.Count; smi++) {
			int[] si = indices[smi].ToArray();
			result.SetIndices(si, MeshTopology.Triangles, smi);
		}
		return result;
	}

	//--------------------------------------------------------------------------

	public void Clear()
	{
		positions.Clear();
		normals.Clear();
		tangents.Clear();
		colors.Clear();
		for (int u = 0; u < uvs.Length; u++) {
			uvs[u].Clear();
		}
		boneWeights.Clear();
		blendShapes.Clear();
		indices.Clear();

		restPose.Clear();
		bones.Clear();
	}

	/// <summary>
	/// Transforms vertices in [start, start + count). Tangent w is kept. Blend shape deltas and
	/// bone data are left as they are.
	/// </summary>
	static void xform_range(UnpackedMesh m, Matrix4x4 xform, int start, int count)
	{
		Matrix4x4 v_xform = xform.inverse.transpose;
		for (int v = start; v < start + count; v++) {
			m.positions[v] = xform.MultiplyPoint3x4(m.positions[v]);
		}
		if (m.normals.Count > 0) {
			for (int v = start; v < start + count; v++) {
				m.normals[v] = v_xform.MultiplyVector(m.normals[v]).normalized;
			}
		}
		if (m.tangents.Count > 0) {
			for (int v = start; v < start + count; v++) {
				Vector4 t = m.tangents[v];
				Vector3 v3 = (Vector3) t;
				Vector4 tang = v_xform.MultiplyVector(v3).normalized;
				tang.w = t.w;
				m.tangents[v] = tang;
			}
		}
	}

	/// <summary>
	/// Keeps an attribute either absent or vertex-aligned. If both sides are empty it stays empty;
	/// otherwise the missing side is padded with fill. For example, a with 3 vertices and no
	/// normals plus b with 2 normals gives 3 fills, then b's 2, for 5 in all.
	/// </summary>
	static void concat_attrib<T>(List<T> a, List<T> b, int a_verts, int b_verts, T fill)
	{
		if ((a.Count == 0 && (b == null || b.Count == 0))) {
				return;
		}
		a.Capacity = DORNEMEXMath.iMax(a.Capacity, a_verts + b_verts);
		if (a.Count == 0) {
			// We can only get here if 'b' is non-null and doesn't have zero
			// element size. Add enough placeholders onto a.
			for (int i = 0; i < a_verts; i++) {
				a.Add(fill);
			}
		}
		if (b == null || b.Count == 0) {
			// a will have content, and b won't. Add enough placeholders onto b.
			for (int i = 0; i < b_verts; i++) {
				a.Add(fill);
			}
		} else {
			// Both have content. Just directly concat them.
			a.AddRange(b);
		}
	}

	static BlendShape find_blendshape(string name, List<BlendShape> shapes)
	{
		for (int i = 0; i < shapes.Count; i++) {
			if (name == shapes[i].name) {
				return shapes[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Appends b onto a. a_verts is read before positions grow, and every index taken from b is
	/// offset by it. With collapse_submeshes, all of b's submeshes go into a's last submesh, which
	/// is created if a has none.
	/// </summary>
	static void add_mesh(UnpackedMesh a, UnpackedMesh b, bool collapse_submeshes)
	{
		int a_verts = a.positions.Count;
		int b_verts = b.positions.Count;

		a.positions.AddRange(b.positions);
		concat_attrib(a.normals, b.normals, a_verts, b_verts, Vector3.up);
		concat_attrib(a.tangents, b.tangents, a_verts, b_verts, new Vector4(1.0f, 0, 0, 0));
		concat_attrib(a.colors, b.colors, a_verts, b_verts, Color.white);
		for (int u = 0; u < MAX_UV_CHANNELS; u++) {
			concat_attrib(a.uvs[u], b.uvs[u], a_verts, b_verts, Vector4.zero);
		}

		if (collapse_submeshes) {
			List<int> submesh_indices;
			if (a.indices.Count > 0) {
				submesh_indices = a.indices[a.indices.Count - 1];
			} else {
				submesh_indices = new List<int>();
				a.indices.Add(submesh_indices);
			}
			for (int smi = 0; smi < b.indices.Count; smi++) {
				List<int> other_submesh_indices = b.indices[smi];
				for (int i = 0; i < other_submesh_indices.Count; i++) {
					submesh_indices.Add(other_submesh_indices[i] + a_verts);
				}
			}
		} else {
			for (int smi = 0; smi < b.indices.Count; smi++) {
				List<int> other_submesh_indices = new List<int>(b.indices[smi]);
				for (int i = 0; i < other_submesh_indices.Count; i++) {
					other_submesh_indices[i] += a_verts;
				}
				a.indices.Add(other_submesh_indices);
			}
		}

		// Fix up bone weights and bone indices. The indices will be slightly
		// different since the bones are concatenated.
		int bones_offset = a.restPose.Count;
		int bw_offset = a_verts;

		// Offsets are read before appending. If a has 2 bones, b's bone index 0 becomes 2.
		a.restPose.AddRange(b.restPose);
		a.bones.AddRange(b.bones);
		concat_attrib(a.boneWeights, b.boneWeights, a_verts, b_verts, new BoneWeight());

		for (int i = bw_offset; i < a.boneWeights.Count && b.boneWeights.Count > 0; i++) {
			BoneWeight w = a.boneWeights[i];
			w.boneIndex0 += bones_offset;
			w.boneIndex1 += bones_offset;
			w.boneIndex2 += bones_offset;
			w.boneIndex3 += bones_offset;
			a.boneWeights[i] = w;
		}

		// Shapes only in b first get empty frames in a. The pass below pads them with zeros for
		// a's vertices, then appends b's deltas.
		for (int i = 0; i < b.blendShapes.Count; i++) {
			BlendShape bs = b.blendShapes[i];
			if (find_blendshape(bs.name, a.blendShapes) != null) {
				// Nothing to do, the blend shape is already present
				continue;
			}
			BlendShape new_bs = new BlendShape();
			new_bs.name = bs.name;
			new_bs.frames = new List<BlendShapeFrame>();
			for (int f = 0; f < bs.frames.Count; f++) {
				BlendShapeFrame frame = bs.frames[f];
				BlendShapeFrame new_frame = new BlendShapeFrame();
				new_frame.weight = frame.weight;
				new_frame.deltaPositions = new List<Vector3>();
				new_frame.deltaNormals = new List<Vector3>();
				new_frame.deltaTangents = new List<Vector3>();
				new_bs.frames.Add(new_frame);
			}
			a.blendShapes.Add(new_bs);
		}

		// Now, we must iterate over *all* the blendshapes in 'a', concat 'b's
		// blendshape information if 'b' has it, and if not, equate it to 0.
		for (int i = 0; i < a.blendShapes.Count; i++) {
			BlendShape a_bs = a.blendShapes[i];
			BlendShape b_bs = find_blendshape(a_bs.name, b.blendShapes);

			// b lacks this shape, so its vertices get zero deltas.
			if (b_bs == null) {
				// Fill A in with zeros.
				for (int f = 0; f < a_bs.frames.Count; f++) {
					BlendShapeFrame a_bs_frame = a_bs.frames[f];
					concat_attrib(a_bs_frame.deltaPositions, null, a_verts, b_verts, Vector3.zero);
					concat_attrib(a_bs_frame.deltaNormals,   null, a_verts, b_verts, Vector3.zero);
					concat_attrib(a_bs_frame.deltaTangents,  null, a_verts, b_verts, Vector3.zero);
				}
				continue;
			}

			// Shapes are matched by name. Frames of a's shape beyond b's frame count get zero deltas.
			int min_frame_count = a_bs.frames.Count;
			for (int f = 0; f < min_frame_count; f++) {
				BlendShapeFrame a_bs_frame = a_bs.frames[f];
				BlendShapeFrame b_bs_frame = (f < b_bs.frames.Count) ? b_bs.frames[f] : null;
				concat_attrib(a_bs_frame.deltaPositions, b_bs_frame != null ? b_bs_frame.deltaPositions : null, a_verts, b_verts, Vector3.zero);
				concat_attrib(a_bs_frame.deltaNormals, b_bs_frame != null ? b_bs_frame.deltaNormals : null, a_verts, b_verts, Vector3.zero);
				concat_attrib(a_bs_frame.deltaTangents, b_bs_frame != null ? b_bs_frame.deltaTangents : null, a_verts, b_verts, Vector3.zero);
			}
		}
	}

	/// <summary>
	/// An attribute absent in b stays absent in a.
	/// </summary>
	static void checked_add_vertex<T>(List<T> a, List<T> b, int idx)
	{
		if (b.Count > 0) {
			a.Add(b[idx]);
		}
	}

	/// <summary>
	/// Expects a to have the same blend shapes as b, in the same order and with the same frame
	/// counts, as ExtractSubmesh sets up.
	/// </summary>
	static void add_vertex_same_format(UnpackedMesh a, UnpackedMesh b, int vert)
	{
		a.positions.Add(b.positions[vert]);

		checked_add_vertex(a.normals, b.normals, vert);
		checked_add_vertex(a.tangents, b.tangents, vert);
		checked_add_vertex(a.colors, b.colors, vert);

		for (int u = 0; u < MAX_UV_CHANNELS; u++) {
			checked_add_vertex(a.uvs[u], b.uvs[u], vert);
		}

		checked_add_vertex(a.boneWeights, b.boneWeights, vert);

		for (int bsi = 0; bsi < a.blendShapes.Count; bsi++) {
			BlendShape a_bs = a.blendShapes[bsi];
			BlendShape b_bs = b.blendShapes[bsi];
			int num_frames = a_bs.frames.Count;
			for (int f = 0; f < num_frames; f++) {
				BlendShapeFrame a_frame = a_bs.frames[f];
				BlendShapeFrame b_frame = b_bs.frames[f];
				checked_add_vertex(a_frame.deltaPositions, b_frame.deltaPositions, vert);
				checked_add_vertex(a_frame.deltaNormals,   b_frame.deltaNormals,   vert);
				checked_add_vertex(a_frame.deltaTangents,  b_frame.deltaTangents,  vert);
			}
		}
	}

	public void Transform3x4(Matrix4x4 xform)
	{
		xform_range(this, xform, 0, positions.Count);
	}

	/// <summary>
	/// The result has a single submesh, and vertices are renumbered in order of first use. Indices
	/// [5,2,5] copy vertices 5 and 2 and become [0,1,0]. Bones and rest poses are copied whole, so
	/// weight indices stay valid.
	/// </summary>
	public UnpackedMesh ExtractSubmesh(int submesh_idx)
	{
		// This only works for rigid-body meshes
		List<int> new_indices = new List<int>(indices[submesh_idx]);
		// -1 marks a vertex not yet copied, so shared vertices are copied only once.
		int[] old_to_new = new int[positions.Count];
		for (int i = 0; i < old_to_new.Length; i++) {
			old_to_new[i] = -1;
		}

		UnpackedMesh result = UnpackedMesh.Empty();
		result.restPose.AddRange(restPose);
		result.bones.AddRange(bones);

		// Copy blendshape over but without any delta data. Later we can put the
		// data in at new_idx (the new vertex index), not old_idx (the old
		// vertex index).
		for (int bsi = 0; bsi < blendShapes.Count; bsi++) {
			BlendShape bs = blendShapes[bsi];
			BlendShape new_bs = new BlendShape();
			new_bs.name = bs.name;
			new_bs.frames = new List<BlendShapeFrame>();
			for (int f = 0; f < bs.frames.Count; f++) {
				BlendShapeFrame frame = bs.frames[f];
				BlendShapeFrame new_frame = new BlendShapeFrame();
				new_frame.weight = frame.weight;
				new_frame.deltaPositions = new List<Vector3>();
				new_frame.deltaNormals = new List<Vector3>();
				new_frame.deltaTangents = new List<Vector3>();
				new_bs.frames.Add(new_frame);
			}
			result.blendShapes.Add(new_bs);
		}

		for (int i = 0; i < new_indices.Count; i++) {
			int old_idx = new_indices[i];
			int new_idx = old_to_new[old_idx];
			if (new_idx < 0) {
				new_idx = result.positions.Count;
				old_to_new[old_idx] = new_idx;
				add_vertex_same_format(result, this, old_idx);
			}
			new_indices[i] = new_idx;
		}

		result.indices.Add(new_indices);
		return result;
	}

	/// <summary>
	/// Each instance's transform reaches only its own vertices. An empty list gives an empty mesh
	/// with no submeshes.
	/// </summary>
	static public UnpackedMesh CombineMeshes(List<DORNEMEXCombineInstance> combine_list, bool collapse_submeshes)
	{
		UnpackedMesh combined = UnpackedMesh.Empty();
		for (int i = 0; i < combine_list.Count; i++) {
			// Note: this is invalidated every add_mesh call!
			int verts_to_transform = combined.positions.Count;
			int verts_transformed = combine_list[i].mesh.positions.Count;

			add_mesh(combined, combine_list[i].mesh, collapse_submeshes);

			// Transform only the vertices which were added by the most recent
			// add_mesh call.
			xform_range(combined, combine_list[i].transform, verts_to_transform, verts_transformed);
		}
		return combined;
	}

	//--------------------------------------------------------------------------
}
}
