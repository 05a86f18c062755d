/*
 * Dresses a skinned avatar by attaching clothing, hair, shoes, a handbag and a fetched head mesh,
 * and keeps one entry per clothing type in m_Worn. Skinned items are rebound to the avatar's own
 * bones by bone name so they deform with m_Self, while shoes are parented to fixed foot transforms
 * instead. WearCloth gives every material slot a fresh copy of a per-type template and enforces
 * the outfit rules: a one-piece clears tops, bottoms and outerwear, and a top or bottom swaps a
 * one-piece for a default counterpart. It then records non-default garments through
 * m_LastWornCloth and applies a fabric look through SetMaterial. SetTexture, SetColor and
 * SetMaterial find their target in m_Worn, so they only work after the item has been worn. SetHead
 * chains fetch callbacks to load a head mesh, face texture and body textures for an email.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TriLib;


namespace Welridor.Avatar
{

public class AvatarDresser : MonoBehaviour
{
    /// <summary>
    /// DressEntry is a reference type, so SetColor updates the stored entry in place. gameObjects
    /// holds every object of one worn item: two for shoes (left first) and one for everything else
    /// here. Index 0 is the object that SetTexture, SetColor and SetMaterial act on.
    /// </summary>
    public class DressEntry
    {
        public List<GameObject> gameObjects;
        public string id;
        public string genId;
        public Color color;
    }
    
    /// <summary>
    /// The avatar's body renderer. Its bones form the name lookup that worn skinned items are
    /// rebound to, and SetHead replaces its materials.
    /// </summary>
    [SerializeField] private SkinnedMeshRenderer m_Self;
	[SerializeField] private bool isFemale;
	
    /// <summary>
    /// Per-type templates. Worn items get copies rather than these assets, except that WearHair
    /// writes shader and texture onto the hairMat asset itself before copying it.
    /// </summary>
    [Header("Cloth Materials")]	
	public Material bottomMat;
	public Material topMat;
	public Material outerMat;
	public Material onepieceMat;
	public Material hairMat;
    /// <summary>
    /// Detail albedo maps that the matching fabric builder lays over a garment's main texture.
    /// Silk, cotton and satin clear the detail map instead.
    /// </summary>
    [Header("Detail textures")]
    [SerializeField]private Texture2D woolDetail;
	[SerializeField] private Texture2D furDetail;
	[SerializeField] private Texture2D leatherDetail;
	[SerializeField] private Texture2D polysterDetail;
	[SerializeField] private Texture2D velvetDetail;
    [SerializeField] private Texture2D denimDetail;
	/// <summary>
	/// headMatIndices lists the body material slots that SetHead swaps for clearMat copies.
	/// objLocalScale and objLocalPosition become the loaded head's local transform under headRef.
	/// </summary>
	[Header("Head OBJ")]
	[SerializeField] private int[] headMatIndices;
	[SerializeField] private Material clearMat;
	[SerializeField] private Transform headRef;
	[SerializeField] private Vector3 objLocalScale;
	[SerializeField] private Vector3 objLocalPosition;
	[SerializeField] private Material FaceMat;
	[SerializeField] private int[] faceUpdateIndices;
	/// <summary>
	/// Shoes are parented to these transforms with an identity local transform rather than rebound
	/// to bones.
	/// </summary>
	[Header("References")]
	[SerializeField] private Transform leftShoeRef;
	[SerializeField] private Transform rightShoeRef;

	[Header("Defaults")]
	[SerializeField] private GameObject defaultTop;
	[SerializeField] private GameObject defaultBottom;
	[SerializeField] private GameObject defaultLeftShoe;
	[SerializeField] private GameObject defaultRightShoe;
	[SerializeField] private GameObject defaultHair;
	[SerializeField] private bool wearDefaultsOnStart = false;
    
    private GameObject defaultHandbag;
	/// <summary>
	/// bodyMaterial is the template for arm and hand pieces worn through WearCloth. neckMaterial is
	/// the Neck template, and SetHead also puts this asset, uncopied, into body slot 1.
	/// </summary>
	[Header("Default Body Parts")]
	[SerializeField] private Material bodyMaterial;
	[SerializeField] private Material neckMaterial;
	[Header("Default Textures")]
	[SerializeField] private Texture2D defaultTopTexture;
	[SerializeField] private Texture2D defaultBottomTexture;
	[SerializeField] private Texture2D defaultFaceMat;
	[SerializeField] private Texture2D defaultEyeMat;
	[SerializeField] private Texture2D defaultBodyTexture;
	     
    [Header("HairTextures")]
    [SerializeField] private Texture2D straightTex;
	[SerializeField] private Texture2D rotatedTex;
	[SerializeField] private Texture2D afroTex;
	
    [NonSerialized] public GameObject leftArm;
    [NonSerialized] public GameObject rightArm;
    [NonSerialized] public GameObject leftHand;
    [NonSerialized] public GameObject rightHand;

	/// <summary>
	/// These are exact ids matched by IsTuckedIn, so an id with any extra suffix does not count as
	/// tucked in.
	/// </summary>
	public string[] tuckIns = 
    {
        "male_tops_shirt_dress",
        "female_tops_top_buttonup",
        "female_tops_top_bodysuit",
        "female_tops_top_tank",
        "female_tops_top_tube",
        "female_tops_top_shirt"
    };
    /// <summary>
    /// Receives the whole wornClothes map each time WearCloth records a non-default top, bottom or
    /// one-piece.
    /// </summary>
    public LastWorn m_LastWornCloth;
    
    /// <summary>
    /// Wear methods destroy the previous entry's objects before overwriting it. RemoveCloth
    /// destroys objects but keeps the entry, so an entry can hold destroyed objects, which Unity
    /// compares equal to null.
    /// </summary>
    public Dictionary<AvatarClothType, DressEntry> m_Worn = new Dictionary<AvatarClothType, DressEntry>();
    private GameObject headObj;

    /// <summary>
    /// Last non-default Tops, Bottoms and OnePiece ids. One-piece rules also remove entries here,
    /// but removals alone do not rewrite the JSON; only the next recorded garment does.
    /// </summary>
    private Dictionary<AvatarClothType, LastWornClothModel> wornClothes = new Dictionary<AvatarClothType, LastWornClothModel>();
    /// <summary>
    /// Returns the same dictionary, so changes made through it alter the dresser's state.
    /// </summary>
    public Dictionary<AvatarClothType, DressEntry> Worn => m_Worn;

    /// <summary>
    /// Top and bottom go through WearCloth, so each follows its one-piece rules. DefaultWorn is
    /// published only after all four items are on.
    /// </summary>
    public void WearDefaults()
    {
	    WearDefaultTop();
	    WearDefaultBottom();
	    WearDefaultShoes();
	    WearDefaultHair();
		
		BlipSystem.Publish("DefaultWorn");
    }

    public void WearDefaultTop()
    {
        // The copy, not the prefab, is worn, because the worn object is destroyed on replacement.
        // The texture is set after WearCloth because SetTexture looks the item up in m_Worn.
        GameObject go = Instantiate(defaultTop);
        WearCloth("default", "default", go, AvatarClothType.Tops);
        SetTexture(defaultTopTexture, AvatarClothType.Tops);
	}
    
	public void WearDefaultBottom()
	{
		GameObject go = Instantiate(defaultBottom);
		WearCloth("default", "default", go, AvatarClothType.Bottoms);
		// Only the GameObject name changes; the DressEntry id stays "default".
		go.name = "default (clone)";
        SetTexture(defaultBottomTexture, AvatarClothType.Bottoms);
	}

	public void WearDefaultHair()
	{
		GameObject go = Instantiate(defaultHair);
		WearHair("default", go);
		
		Color col;
		ColorUtility.TryParseHtmlString("#E5CBABFF", out col);
		Debug.Log(col.b);
		
		// Forces the alpha of the user's stored hair colour to 255, then rebuilds the hair's
		// materials from hairMat copies tinted with it.
		User.Current.hairColor.a = 255;
		SetColor(User.Current.hairColor,AvatarClothType.Hair);
	}

	public void WearDefaultShoes()
	{
		// This id is what m_Worn records for the new pair.
		WearShoes("default_s_m_high", Instantiate(defaultLeftShoe), Instantiate(defaultRightShoe));
	}
	
	/// <summary>
	/// Case-sensitive linear comparison over tuckIns. It logs and returns on the first exact match.
	/// </summary>
	public bool IsTuckedIn(string clothId)
	{
		foreach (string id in tuckIns)
		{
			if (clothId == id)
			{
				Debug.Log("from is Tucked In" + id);
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// The new shoes are parented first and the previous pair is destroyed afterwards. Destroy
	/// takes effect at the end of the frame, so both pairs exist briefly.
	/// </summary>
	public void WearShoes(string id, GameObject leftShoe, GameObject rightShoe)
	{
		ApplyItem(leftShoe, leftShoeRef);
		ApplyItem(rightShoe, rightShoeRef);
		
		if (m_Worn.ContainsKey(AvatarClothType.Shoes))
		{
			m_Worn[AvatarClothType.Shoes].gameObjects.ForEach(x => Destroy(x));
		}
		
		m_Worn[AvatarClothType.Shoes] = new DressEntry
		{
			gameObjects = new List<GameObject>(){leftShoe, rightShoe},
			id = id
		};
	}
	
	/// <summary>
	/// Binds the hair to the avatar skeleton, gives every renderer in it a copy of hairMat textured
	/// for its style, then replaces the previous hair. HairMaterialUtility maps the id to a style
	/// name. For example, "Afrohair" selects afroTex, and an unmatched name leaves the copy with no
	/// main texture.
	/// </summary>
	public void WearHair(string id, GameObject hair)
	{
		WearSkinnedMeshRenderer(hair, transform);
		var rendererArray = hair.GetComponentsInChildren<Renderer>();
		
		foreach (Renderer renderer in rendererArray)
		{
			// This sets the shader and the texture on the shared hairMat asset, which SetColor copies
			// for the hair's colour; the instance is taken once the texture is chosen.
			hairMat.shader = Shader.Find("Hair/HairStandard");
			
			var hairShader = HairMaterialUtility.GetHairShader(id);
			if(hairShader == "HairTex_Straight")
			{
				hairMat.mainTexture = straightTex;
			}
			else if(hairShader == "HairTex_Rotated")
			{
				hairMat.mainTexture = rotatedTex;
			}
			else if(hairShader == "Afrohair")
			{
				hairMat.mainTexture = afroTex;
			}
			else
			{
				hairMat.mainTexture = null;
			}
			renderer.material = Instantiate(hairMat);
		}

		if (m_Worn.ContainsKey(AvatarClothType.Hair))
		{
			m_Worn[AvatarClothType.Hair].gameObjects.ForEach(x => Destroy(x));
		}
		
		m_Worn[AvatarClothType.Hair] = new DressEntry
		{
			gameObjects = new List<GameObject>(){hair},
			id = id
		};
	}
	
	/// <summary>
	/// Rebinds by name: each bone of the first SkinnedMeshRenderer under go is swapped for the
	/// avatar bone of the same name, so the item deforms with m_Self rather than with its own
	/// imported skeleton.
	/// </summary>
	public void WearSkinnedMeshRenderer(GameObject go, Transform parent)
	{
		go.SetActiveRecursively();
		var myBones = new Dictionary<string, Transform>();
		// If m_Self has two bones with the same name, the later one wins.
		foreach (Transform myBone in m_Self.bones)
			myBones[myBone.name] = myBone;
		
		var rendererBones = go.GetComponentInChildren<SkinnedMeshRenderer>().bones;
		
		for (var i = 0; i < rendererBones.Length; ++i)
		{
			// Null slots stay null and are not looked up.
			if (rendererBones[i] == null) { continue; }
			
			var key = rendererBones[i].name;
			// TryGetValue writes straight into the array. On a miss it stores null there, so a
			// bone the avatar lacks ends up unbound rather than kept from the item's own skeleton.
			if (!myBones.TryGetValue(key, out rendererBones[i]))
			{
				Debug.LogWarning("Failed to get bone: " + key);
			}
		}
		
		// The edited array takes effect only once it is assigned back. updateWhenOffscreen makes
		// bounds follow the animated pose, so the item is not culled by stale bounds.
		go.GetComponentInChildren<SkinnedMeshRenderer>().bones = rendererBones;
		go.GetComponentInChildren<SkinnedMeshRenderer>().updateWhenOffscreen = true;
	}
	
	/// <summary>
	/// Uses the same bone rebinding as hair, then destroys the previous handbag and replaces its
	/// entry.
	/// </summary>
	public void WearHandbag(string id, GameObject handbag)
	{
		WearSkinnedMeshRenderer(handbag, transform);

		if (m_Worn.ContainsKey(AvatarClothType.Handbag))
		{
			m_Worn[AvatarClothType.Handbag].gameObjects.ForEach(x => Destroy(x));
		}
		
		m_Worn[AvatarClothType.Handbag] = new DressEntry
		{
			gameObjects = new List<GameObject>(){handbag},
			id = id
		};
		
		var idSplit = id.Split('_');
		var mat_id = idSplit[0] + "_" + idSplit[1] + "_" + idSplit[3];
	}

    /// <summary>
    /// Resolves the type from the id through Parser and forwards. An id whose type has no case in
    /// WearCloth yields false.
    /// </summary>
    public bool WearCloth(string id, string genId, GameObject clothGO)
    {
	    AvatarClothType type = Parser.GetAvatarClothTypeFromId(id);
	    return WearCloth(id, genId, clothGO, type);
    }
    
	/// <summary>
	/// The order of steps matters: materials and bones are prepared, conflicting types are cleared,
	/// the old item of this type is destroyed, and only then is the new one stored, recorded and
	/// given its fabric. It returns false without touching m_Worn when there is no skinned
	/// renderer, or when the type has no template (hair, shoes, handbag, head). It also returns
	/// false after storing the item if the fabric step reports failure.
	/// </summary>
	public bool WearCloth(string id, string genId, GameObject clothGO, AvatarClothType type)
	{		
		clothGO.SetActiveRecursively();

		var rend = clothGO.GetComponentInChildren<SkinnedMeshRenderer>();
		if (rend == null) {
			Debug.Log("Skinned mesh renderer is null");
			return false;
		}
		rend.updateWhenOffscreen = true;
		
		// Every slot gets its own copy of one template, so the item's imported materials are
		// discarded. For example, a top with three slots gets three topMat copies, each named
		// "Tops".
		var materials = new Material[rend.materials.Length];
		Material material_reference = null;
		switch (type)
		{
			case AvatarClothType.Tops:
				material_reference = topMat;
				break;
			case AvatarClothType.Bottoms:
				material_reference = bottomMat;
				break;
			case AvatarClothType.Outerwear:
				material_reference = outerMat;
				break;
			case AvatarClothType.OnePiece:
				material_reference = onepieceMat;
				break;
			case AvatarClothType.Arm_left:
			case AvatarClothType.Arm_right:
			case AvatarClothType.Hands_left:
			case AvatarClothType.Hands_right:
			    material_reference = bodyMaterial;
				break;
			case AvatarClothType.Neck:
				// neckMaterial is chosen if any slot has a name other than default_eye_mat. The
				// loop below then replaces every slot, eye slots included, with a neckMaterial
				// copy.
				foreach (var r in rend.materials)
				{
					if (r.name == "default_eye_mat")
						continue;

					material_reference = neckMaterial;
				}
				break;
			default:
				return false;
		}
		
		for (int i = 0; i < materials.Length; i++)
		{
			materials[i] = Instantiate(material_reference);
			materials[i].name = type.ToString();
		}

		rend.materials = materials;
		
		// Uses the same name-based rebinding as WearSkinnedMeshRenderer. The result is held in
		// rendererBones and assigned only after conflicting items are cleared.
		var myBones = new Dictionary<string, Transform>();
		foreach (Transform myBone in m_Self.bones)
			myBones[myBone.name] = myBone;
		
		var rendererBones = rend.bones;
		bool allBonesBound = true;

		for (var i = 0; i < rendererBones.Length; ++i)
		{
			if (rendererBones[i] == null)
			{
				allBonesBound = false;
				continue;
			}
			var key = rendererBones[i].name;
			if (!myBones.TryGetValue(key, out rendererBones[i]))
			{
				Debug.LogWarning("Failed to get bone: " + key);
				allBonesBound = false;
			}
		}
		
		// A top displaces any one-piece and any outerwear; the keys are removed explicitly because
		// RemoveCloth keeps them. The one-piece key is still present when WearDefaultBottom runs,
		// so that nested WearCloth(Bottoms) call also wears a default top. RemoveCloth(type) below
		// then destroys that default top when this top takes the slot.
		if (type == AvatarClothType.Tops)
		{
			if (m_Worn.Keys.Contains(AvatarClothType.OnePiece))
			{
				Debug.Log(m_Worn.Keys.Contains(AvatarClothType.OnePiece));
				RemoveCloth(AvatarClothType.OnePiece);
				WearDefaultBottom();
			}
			RemoveCloth(AvatarClothType.Outerwear);
			m_Worn.Remove(AvatarClothType.Outerwear);
			m_Worn.Remove(AvatarClothType.OnePiece);
			wornClothes.Remove(AvatarClothType.OnePiece);
		}
		else if (type == AvatarClothType.OnePiece)
		{
			// A one-piece displaces tops, bottoms and outerwear. The last-worn records for tops
			// and bottoms are dropped too, but the JSON is rewritten only if this one-piece is
			// non-default.
			RemoveCloth(AvatarClothType.Outerwear);
			RemoveCloth(AvatarClothType.Tops);
			RemoveCloth(AvatarClothType.Bottoms);
			m_Worn.Remove(AvatarClothType.Tops);
			m_Worn.Remove(AvatarClothType.Bottoms);
			m_Worn.Remove(AvatarClothType.Outerwear);
			wornClothes.Remove(AvatarClothType.Tops);
			wornClothes.Remove(AvatarClothType.Bottoms);
		}
		else if (type == AvatarClothType.Bottoms)
		{
			// A bottom swaps a worn one-piece for a default top. The key is removed before
			// WearDefaultTop, so that nested call does not apply the one-piece rule again.
			if (m_Worn.Keys.Contains(AvatarClothType.OnePiece))
			{
				RemoveCloth(AvatarClothType.OnePiece);
				m_Worn.Remove(AvatarClothType.OnePiece);
				wornClothes.Remove(AvatarClothType.OnePiece);
				WearDefaultTop();
			}
		} 
		// Destroys the previous item of this type; its entry is overwritten next. Types without a
		// rule above only replace their own previous item.
		RemoveCloth(type);
		
		rend.bones = rendererBones;
		
		m_Worn[type] = new DressEntry
		{
			gameObjects = new List<GameObject>(){clothGO},
			id = id,
			genId = genId
		};

		// Only non-default tops, bottoms and one-pieces are remembered. Remove then Add replaces
		// the earlier record, and the whole map is written each time.
		if (id != "default")
        {
            if(type == AvatarClothType.Tops || type == AvatarClothType.Bottoms || type == AvatarClothType.OnePiece)
            {
                if(wornClothes.ContainsKey(type))
                {
                    wornClothes.Remove(type);	
                }

                wornClothes.Add(type, new LastWornClothModel{clothId = id,genClothId = genId});
                m_LastWornCloth.WriteToJson(wornClothes);
            }            
        }
		
		// Since "female" contains "male", any id with an underscore and either word passes. For
		// example, "female_tops_top_tank" splits into four parts and gets its default fabric from
		// MaterialUtility, while "default" is skipped. A false return here comes after the cloth
		// is already stored and recorded.
		if((id.Contains("_") && id.Contains("male")) || id.Contains("female"))
		{
			string[] splitID = id.Split('_');
			if (splitID.Length >= 3)
			{
				if (!SetMaterial(MaterialUtility.GetDefaultMaterial(id), type))
				{
					return false;
				}
			}
		}
		

		return true;
	}

	/// <summary>
	/// Parents item to the reference transform and resets its local rotation and position to zero
	/// and its scale to one, so it sits exactly on the reference.
	/// </summary>
	void ApplyItem(GameObject item, Transform parent)
	{
		item.SetActiveRecursively();
		
		item.transform.parent = parent;
		item.transform.localEulerAngles = Vector3.zero;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
	}

	public void RemoveCloth(string id)
	{
		RemoveCloth(Parser.GetAvatarClothTypeFromId(id));
	}

	/// <summary>
	/// Does nothing for a type that is not worn. Callers that clear a slot remove the key
	/// themselves.
	/// </summary>
	public void RemoveCloth(AvatarClothType type)
	{
		if (!m_Worn.ContainsKey(type)) { return; }
		
		m_Worn[type].gameObjects.ForEach(x => Destroy(x));
	}

	/// <summary>
	/// Runs a chain of callbacks: face texture, then the OBJ mesh for the same email, then neck and
	/// body textures. A null face texture stops the whole chain, and a failed mesh load throws
	/// inside the mesh callback.
	/// </summary>
	public void SetHead(string email)
	{
		AssetFetcher.FetchHeadTexture(email, (tex) =>
		                                                    {
			                                                    if (tex == null) { return; }

			                                                    using (var assetLoader = new AssetLoader())
			                                                    {
				                                                    AssetFetcher.FetchHeadMesh(email,
				                                                                                              (bytes) =>
				                                                                                              {
					                                                                                              // TriLib parses the bytes as OBJ, selected by the
					                                                                                              // ".obj" extension hint.
					                                                                                              var go = assetLoader
						                                                                                              .LoadFromMemory(bytes,
						                                                                                                              ".obj");

					                                                                                              if (go == null)
					                                                                                              {
						                                                                                              throw new
							                                                                                              Exception("Could not load obj from path");
					                                                                                              }
					                                                                                              
					                                                                                              // Destroys headRef's children so the previous head
					                                                                                              // is removed before the new one is parented there.
					                                                                                              foreach (Transform t in headRef)
					                                                                                              {
						                                                                                              Destroy(t.gameObject);
					                                                                                              }

					                                                                                              var loadedHead =
						                                                                                              go.transform; // This could be a problem since TriLib could load more that one game object.
					                                                                                              // Local scale and position come from the inspector
					                                                                                              // fields, and rotation is zeroed so the head takes
					                                                                                              // headRef's orientation.
					                                                                                              loadedHead.parent =
						                                                                                              headRef;
					                                                                                              loadedHead.localScale =
						                                                                                              objLocalScale;
					                                                                                              loadedHead.localPosition =
						                                                                                              objLocalPosition;
					                                                                                              loadedHead
						                                                                                              .localEulerAngles =
						                                                                                              Vector3.
							                                                                                              zero;

					                                                                                              if (go != null)
					                                                                                              {
						                                                                                              go
							                                                                                              .SetLayerRecursively(15);
					                                                                                              }

					                                                                                              // A copy of the shared FaceMat, so the fetched face
					                                                                                              // texture stays on this head.
					                                                                                              var faceMat = Instantiate(FaceMat);
					                                                                                              faceMat.mainTexture =
						                                                                                              tex;
					                                                                                              // Only the first Renderer in the loaded head gets
					                                                                                              // the face material.
					                                                                                              go
						                                                                                              .GetComponentInChildren<Renderer
						                                                                                              >()
						                                                                                              .material =
						                                                                                              faceMat;

					                                                                                              // Every body material is copied, so the edits below
					                                                                                              // do not alter the shared assets.
					                                                                                              var newMats =
						                                                                                              new
							                                                                                              List<Material
							                                                                                              >();
					                                                                                              foreach (var mat in
						                                                                                              m_Self
						                                                                                              .materials)
					                                                                                              {
						                                                                                              newMats
							                                                                                              .Add(Instantiate(mat));
					                                                                                              }

					                                                                                              for (int i = 0;
					                                                                                                   i <
					                                                                                                   newMats
					                                                                                                   .Count;
					                                                                                                   i++)
					                                                                                              {
						                                                                                              // For example, with headMatIndices {0, 2} and four
						                                                                                              // body slots, slots 0 and 2 become clearMat copies,
						                                                                                              // slot 1 becomes neckMaterial, and slot 3 stays a
						                                                                                              // body copy.
						                                                                                              if (headMatIndices
					                                                                                                   .ToList()
						                                                                                              .Contains(i))
						                                                                                              {
							                                                                                              newMats[i]
								                                                                                              = Instantiate(clearMat);
						                                                                                              }

						                                                                                              // Slot 1 gets the neckMaterial asset itself,
						                                                                                              // assigned after the clearMat check, so it ends as
						                                                                                              // neckMaterial even if headMatIndices lists 1.
						                                                                                              newMats[1]
							                                                                                              = neckMaterial;

					                                                                                              }
					                                                                                              // Both textures are fetched before either is
					                                                                                              // applied. Clear slots become fully transparent.
					                                                                                              // Every other slot, including neckMaterial at slot
					                                                                                              // 1, first gets the body texture, and then
					                                                                                              // neckMaterial is set to the neck texture, so slot 1
					                                                                                              // ends with the neck texture. If either texture is
					                                                                                              // null, non-clear slots keep what they had.
					                                                                                              AssetFetcher.FetchNeckTexture(email, (neckTex) =>
					                                                                                              {
						                                                                                              AssetFetcher.FetchBodyTexture(email, (bodyTex) =>
						                                                                                              {
							                                                                                              foreach(var mat in newMats)
							                                                                                              {
								                                                                                              Debug.Log(mat.name);
								                                                                                              // Instantiate names a copy after its source with
								                                                                                              // "(Clone)" appended, so this picks out the clearMat
								                                                                                              // copies when that asset is named clear_mat.
								                                                                                              if(mat.name == "clear_mat(Clone)")
								                                                                                              {
									                                                                                              Debug.Log(mat.name);
									                                                                                              mat.mainTexture = null;
									                                                                                              mat.color = new Color(0,0,0,0);
								                                                                                              }
								                                                                                              else
								                                                                                              {
									                                                                                              if(bodyTex != null && neckTex != null)
									                                                                                              {
										                                                                                              mat.mainTexture = bodyTex;
										                                                                                              neckMaterial.mainTexture = neckTex;
									                                                                                              }
								                                                                                              }
							                                                                                              }
						                                                                                              });
						                                                                                              
					                                                                                              });
					                                                                                              

					                                                                                              m_Self.materials = newMats
						                                                                                              .ToArray();
					                                                                                              
					                                                                                              // The entry is removed first because Dictionary.Add
					                                                                                              // throws on a duplicate key. The old head object was
					                                                                                              // already destroyed along with headRef's children.
					                                                                                              if (m_Worn.ContainsKey(AvatarClothType.Head))
					                                                                                              {
						                                                                                              m_Worn.Remove(AvatarClothType.Head);
					                                                                                              }
					                                                                                              
					                                                                                              m_Worn.Add(AvatarClothType.Head, new DressEntry
					                                                                                              {
						                                                                                              gameObjects = new List<GameObject>() {go},
						                                                                                              genId = "generatedHead",
						                                                                                              id = "head",
						                                                                                              color = Color.white
					                                                                                              });
				                                                                                              });
			                                                    }
		                                                    });
	}

    /// <summary>
    /// Resolves the type from the id through Parser, then forwards.
    /// </summary>
    public bool SetTexture(Texture2D tex, string id)
    {
	    AvatarClothType type = Parser.GetAvatarClothTypeFromId(id);
	    return SetTexture(tex, type);
    }
    
	/// <summary>
	/// Applies tex to every material slot of the first Renderer under the item's first object; for
	/// shoes that is the left shoe only. Returns false if the type is not worn or has no renderer.
	/// </summary>
	public bool SetTexture(Texture2D tex, AvatarClothType type)
	{
		if (!m_Worn.ContainsKey(type)) { return false; }

		var go = m_Worn[type].gameObjects[0];
		var renderer = go.GetComponentInChildren<Renderer>();

		if (renderer == null)
		{
			return false;
		}

		foreach (var mat in renderer.materials)
		{
			mat.mainTexture = tex;
		}

		return true;
	}

	/// <summary>
	/// Rebuilds every slot from a fresh template copy tinted with col, so any texture or fabric
	/// look set earlier is lost except what the template carries. For example, hairMat keeps the
	/// hair texture that WearHair set on it. Types without a template use clearMat, and the colour
	/// is stored on the entry.
	/// </summary>
	public bool SetColor(Color col, AvatarClothType type)
	{
		if (!m_Worn.ContainsKey(type)) { return false; }

		var go = m_Worn[type].gameObjects[0];
		var renderer = go.GetComponentInChildren<Renderer>();

		if (renderer == null)
		{
			return false;
		}

		Material material_reference;
		
		switch (type)
		{
			case AvatarClothType.Tops:
				material_reference = topMat;
				break;
			case AvatarClothType.Bottoms:
				material_reference = bottomMat;
				break;
			case AvatarClothType.Hair:
				material_reference = hairMat;
				break;
			case AvatarClothType.OnePiece:
				material_reference = onepieceMat;
				break;
			case AvatarClothType.Outerwear:
				material_reference = outerMat;
				break;
			default:
				material_reference = clearMat;
				break;
		}
		
		var materials = new List<Material>();
		for (var i = 0; i < renderer.materials.Length; ++i)
		{
				var material = Instantiate(material_reference);
				material.color = col;
				materials.Add(material);
		}

		renderer.materials = materials.ToArray();

		m_Worn[type].color = col;
		
		return true;
	}
	
		
	/// <summary>
	/// Resolves the type from the cloth id; the success flag is discarded.
	/// </summary>
	public void SetMaterial(string matString, string clothId)
	{
		SetMaterial(matString, Parser.GetAvatarClothTypeFromId(clothId));
	}

	/// <summary>
	/// Builds a fabric material from the type's template and the current main texture, and puts it
	/// on the item's first Renderer. Only tops, bottoms, outerwear and one-pieces change. Other
	/// types and unlisted fabrics leave the renderer as is and still return true.
	/// </summary>
	private bool SetMaterial(string matString, AvatarClothType type)
	{
		if (!m_Worn.ContainsKey(type)) { return false; }

		GameObject go = null;
		// A destroyed object compares equal to null in Unity, so an entry left behind by
		// RemoveCloth yields false.
		if (m_Worn[type].gameObjects[0] != null)
		{
		    go = m_Worn[type].gameObjects[0];
		}
		var renderer = go == null ? null : go.GetComponentInChildren<Renderer>();
		
		if (renderer == null)
		{
			return false;
		}

		var mat = Parser.GetAvatarClothMaterialFromName(matString);
		switch (type)
		{
			case AvatarClothType.Tops:
			case AvatarClothType.Bottoms:
			case AvatarClothType.Outerwear:
			case AvatarClothType.OnePiece:
				switch (mat)
				{
					case AvatarClothMaterial.silk:
						// Assigning renderer.material replaces the first slot only, so other slots
						// keep the template copies from WearCloth.
						renderer.material = GetSilk(renderer, GetMaterialForClothType(type));
						break;

					case AvatarClothMaterial.cotton:
						renderer.material = GetCotton(renderer, GetMaterialForClothType(type));
						break;

					case AvatarClothMaterial.wool:
						renderer.material = GetWool(renderer, GetMaterialForClothType(type));
						break;

					case AvatarClothMaterial.denim:
						renderer.material = GetDenim(renderer, GetMaterialForClothType(type));
						break;

					case AvatarClothMaterial.fur:
						renderer.material = GetFur(renderer, GetMaterialForClothType(type));
						break;

					case AvatarClothMaterial.leather:
						renderer.material = GetLeather(renderer, GetMaterialForClothType(type));
						break;

					case AvatarClothMaterial.polyester:
						renderer.material = GetPolyester(renderer, GetMaterialForClothType(type));
						break;

					case AvatarClothMaterial.velvet:
						renderer.material = GetVelvet(renderer, GetMaterialForClothType(type));
						break;

					case AvatarClothMaterial.satin:
						renderer.material = GetSatin(renderer, GetMaterialForClothType(type));
						break;
				}

				break;
		}

		return true;
	}

	/// <summary>
	/// Every fabric builder copies the template, carries over the main texture of the renderer's
	/// first material, then sets fabric values. Silk uses glossiness 0.5 and metallic 0.5 with no
	/// detail map.
	/// </summary>
	public Material GetSilk(Renderer renderer, Material mat)
	{
		var material = Instantiate(mat);
		material.mainTexture = renderer.material.mainTexture;
		material.EnableKeyword("_Glossiness");
		material.SetFloat("_Glossiness", 0.5f);
		material.EnableKeyword("_Metallic");
		material.SetFloat("_Metallic", 0.5f);
		material.EnableKeyword("_DetailAlbedoMap");
		material.SetTexture("_DetailAlbedoMap", null);
		
		return material;
	}
	
	/// <summary>
	/// Cotton is fully matte and non-metallic, and its detail map is cleared.
	/// </summary>
	public Material GetCotton(Renderer renderer, Material mat)
	{
		var material = Instantiate(mat);
		material.mainTexture = renderer.material.mainTexture;
		material.EnableKeyword("_Glossiness");
		material.SetFloat("_Glossiness", 0f);
		material.EnableKeyword("_Metallic");
		material.SetFloat("_Metallic", 0f);
		material.SetTexture("_DetailAlbedoMap", null);
		
		return material;
	}
	
	/// <summary>
	/// Wool is matte and non-metallic, with woolDetail as its detail map.
	/// </summary>
	public Material GetWool(Renderer renderer, Material mat)
	{
		var material = Instantiate(mat);
		material.mainTexture = renderer.material.mainTexture;
		material.EnableKeyword("_Glossiness");
		material.SetFloat("_Glossiness", 0f);
		material.EnableKeyword("_Metallic");
		material.SetFloat("_Metallic", 0f);
		material.EnableKeyword("_DetailAlbedoMap");
		material.SetTexture("_DetailAlbedoMap", woolDetail);
		
		return material;
	}

	/// <summary>
	/// Satin uses glossiness 0.2 and metallic 0.5, and its detail map is cleared.
	/// </summary>
	public Material GetSatin(Renderer renderer, Material mat)
	{
		var material = Instantiate(mat);
		material.mainTexture = renderer.material.mainTexture;
		material.EnableKeyword("_Glossiness");
		material.SetFloat("_Glossiness", 0.2f);
		material.EnableKeyword("_Metallic");
		material.SetFloat("_Metallic", 0.5f);
		material.SetTexture("_DetailAlbedoMap", null);
		
		return material;
	}

	/// <summary>
	/// Fur sets fur-shader properties, which have an effect only if the template's shader declares
	/// them. The template's glossiness and metallic values are left unchanged.
	/// </summary>
	public Material GetFur(Renderer renderer, Material mat)
	{
		var material = Instantiate(mat);
		material.mainTexture = renderer.material.mainTexture;
		
		material.EnableKeyword("_Diffuse");
		material.SetFloat("_Diffuse", 1);
		
		material.EnableKeyword("_FurLength");
		material.SetFloat("_FurLength", 0.03f);
		
		material.EnableKeyword("_CutOff");
		material.SetFloat("_CutOff", 0f);
		
		material.EnableKeyword("_Blur");
		material.SetFloat("_Blur", 0.5f);
		
		material.EnableKeyword("_Thickness");
		material.SetFloat("_Thickness", 0.5f);
		
		material.EnableKeyword("_DetailAlbedoMap");
		material.SetTexture("_DetailAlbedoMap", furDetail);
		
		return material;
	}
	
	/// <summary>
	/// Leather uses glossiness 0.4 and metallic 0.35, with leatherDetail as its detail map.
	/// </summary>
	public Material GetLeather(Renderer renderer, Material mat)
	{
		var material = Instantiate(mat);
		material.mainTexture = renderer.material.mainTexture;
		material.EnableKeyword("_Glossiness");
		material.SetFloat("_Glossiness", 0.4f);
		material.EnableKeyword("_Metallic");
		material.SetFloat("_Metallic", 0.35f);
		material.EnableKeyword("_DetailAlbedoMap");
		material.SetTexture("_DetailAlbedoMap", leatherDetail);
		
		return material;
	}
	
	/// <summary>
	/// Polyester uses glossiness 0.5 and metallic 0.4, with polysterDetail as its detail map.
	/// </summary>
	public Material GetPolyester(Renderer renderer, Material mat)
	{
		var material = Instantiate(mat);
		material.mainTexture = renderer.material.mainTexture;

		material.EnableKeyword("_Glossiness");
		material.SetFloat("_Glossiness", 0.5f);
		material.EnableKeyword("_Metallic");
		material.SetFloat("_Metallic", 0.4f);
		material.EnableKeyword("_DetailAlbedoMap");
		material.SetTexture("_DetailAlbedoMap", polysterDetail);
		
		return material;
	}
	
	/// <summary>
	/// Velvet uses glossiness 0.5 and metallic 0.75, with velvetDetail as its detail map.
	/// </summary>
	public Material GetVelvet(Renderer renderer, Material mat)
	{
		var material = Instantiate(mat);
		material.mainTexture = renderer.material.mainTexture;

		material.EnableKeyword("_Glossiness");
		material.SetFloat("_Glossiness", 0.5f);
		
		material.EnableKeyword("_Metallic");
		material.SetFloat("_Metallic", 0.75f);
		
		material.EnableKeyword("_DetailAlbedoMap");
		material.SetTexture("_DetailAlbedoMap", velvetDetail);
		
		return material;
	}
	
	/// <summary>
	/// Denim is matte like cotton, but with denimDetail tiled 20 times in each direction.
	/// </summary>
	public Material GetDenim(Renderer renderer, Material mat)
	{
		var material = Instantiate(mat);
		material.mainTexture = renderer.material.mainTexture;
		
		material.EnableKeyword("_Glossiness");
		material.SetFloat("_Glossiness", 0f);
		material.EnableKeyword("_Metallic");
		material.SetFloat("_Metallic", 0f);
		material.EnableKeyword("_DetailAlbedoMap");
		material.SetTexture("_DetailAlbedoMap", denimDetail);
		material.SetTextureScale("_DetailAlbedoMap", new Vector2(20, 20));

		return material;
	}

	/// <summary>
	/// Hair has a template here, but SetMaterial calls this only for the four garment types. Any
	/// other type returns null.
	/// </summary>
	private Material GetMaterialForClothType(AvatarClothType type)
	{
		switch (type)
		{
			case AvatarClothType.Bottoms:
				return bottomMat;
			case AvatarClothType.Hair:
				return hairMat;
			case AvatarClothType.OnePiece:
				return onepieceMat;
			case AvatarClothType.Outerwear:
				return outerMat;
			case AvatarClothType.Tops:
				return topMat;
			default:
				return null;
		}
	}
}
}
