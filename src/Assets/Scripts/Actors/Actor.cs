using UnityEngine;
using FullInspector;

//모든 행위자(조종체, 아이템, 파괴물)의 기본
public class Actor : BaseBehavior<FullSerializerSerializer> {

	[InspectorCollapsedFoldout]
	public JLang.Data fullName;
	[InspectorCollapsedFoldout]
	public JLang.Data description;
	public Sprite icon;
	//조준, 감지할 때 노리는 중심 (tr.position 기준)
	public Vector3 centerOffset;

	[HideInInspector]
	public Transform tr;
	[HideInInspector]
	public Rigidbody rg;
	[HideInInspector]
	public PhotonView pView;

	protected override void Awake() {
		base.Awake();
		tr = transform;
		rg = GetComponent<Rigidbody>();
		pView = GetComponent<PhotonView>();
	}

	protected virtual void OnDestroy() {
	}
}
