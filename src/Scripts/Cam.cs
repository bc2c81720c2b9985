using UnityEngine;

/// <summary>
/// 카메라 리그.
/// camRoot : 리그의 뿌리. target이 있으면 그 위치를 따라가고 target의 방향(+ 둘러보기 각도)으로 돈다.
/// camTr : 조준과 상호작용 기준이 되는 축. (camRoot의 자식, 혹은 폰의 fpsCamRoot 아래)
/// cam : camTr에 붙어 있는 카메라. 반동과 흔들림은 cam에만 주고 camTr은 건드리지 않는다.
/// </summary>
public class Cam : MonoBehaviour
{
	public Transform camRoot;
	public Transform camTr;
	public Camera cam;

	// 따라갈 대상. 없으면 리그는 부모(예: fpsCamRoot)를 따라 움직인다.
	[SerializeField]
	Transform target;
	[SerializeField]
	float followSpeed = 5f;
	[SerializeField]
	float lookSpeed = 120f;
	[SerializeField]
	float minAngX = -30f;
	[SerializeField]
	float maxAngX = 60f;
	// 좌우 이동시 기울어지는 각.
	[SerializeField]
	float leanAng = 5f;
	[SerializeField]
	float fovSpeed = 10f;

	float angX, angY, lean;

	float targetFov, curFovSpeed;

	float shakeAmount, shakeSpeed;
	Vector2 shakeOffset;

	Actor hitShakeActor;
	float hitShakeAmount, hitShakeDuration, hitShakeT;

	Quaternion recoil = Quaternion.identity;

	/// <summary>
	/// 매 프레임 리그를 갱신한다.
	/// _isFreeLook : 참이면 look 입력으로 대상 주위를 돌아보고, 거짓이면 대상의 뒤쪽으로 돌아온다.
	/// </summary>
	public void UpdateCam(bool _isFreeLook, Vector2 _move, Vector2 _look, float _delT)
	{
		float t = Mathf.Clamp01(_delT * followSpeed);

		if (target)
		{
			if (_isFreeLook)
			{
				angY += _look.x * lookSpeed * _delT;
				angX = Mathf.Clamp(angX - _look.y * lookSpeed * _delT, minAngX, maxAngX);
			}
			else
			{
				angY = Mathf.Lerp(angY, 0f, t);
				angX = Mathf.Lerp(angX, 0f, t);
			}
			lean = Mathf.Lerp(lean, _move.x, t);

			camRoot.position = target.position;
			camRoot.rotation = Quaternion.Lerp(camRoot.rotation, target.rotation * Quaternion.Euler(angX, angY, -lean * leanAng), t);
		}

		// Fov
		if (curFovSpeed > 0f)
			cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, targetFov, Mathf.Clamp01(_delT * curFovSpeed));

		// Shake : 계속 흔들림 (SetShake).
		Vector3 offset = Vector3.zero;
		if (shakeAmount > 0f)
		{
			shakeOffset = Vector2.Lerp(shakeOffset, Random.insideUnitCircle * shakeAmount, Mathf.Clamp01(_delT * shakeSpeed));
			offset += camTr.right * shakeOffset.x + camTr.up * shakeOffset.y;
		}

		// Shake : 맞았을때 잠깐 흔들림 (DoHitShake). 맞은 액터 기준으로 흔든다.
		if (hitShakeT > 0f)
		{
			hitShakeT -= _delT;
			Vector2 r = Random.insideUnitCircle * hitShakeAmount * Mathf.Max(hitShakeT, 0f) / hitShakeDuration;
			Transform actorTr = hitShakeActor ? hitShakeActor.tr : camTr;
			offset += actorTr.right * r.x + actorTr.up * r.y;
		}

		cam.transform.position = camTr.position + offset;
		cam.transform.rotation = camTr.rotation * recoil;
	}

	public void SetFov(float _fov)
	{
		SetFov(_fov, fovSpeed);
	}

	public void SetFov(float _fov, float _speed)
	{
		targetFov = _fov;
		curFovSpeed = _speed;
	}

	public void DoHitShake(Actor _actor, float _amount, float _duration)
	{
		hitShakeActor = _actor;
		hitShakeAmount = _amount;
		hitShakeDuration = _duration;
		hitShakeT = _duration;
	}

	// _amount 0이면 멈춤.
	public void SetShake(float _amount, float _speed)
	{
		shakeAmount = _amount;
		shakeSpeed = _speed;
		if (_amount <= 0f)
			shakeOffset = Vector2.zero;
	}

	public void SetRecoil(Quaternion _recoil)
	{
		recoil = _recoil;
	}
}
