using UnityEngine;

/// <summary>
/// Кладётся на NPC в конце задания.
/// Когда в руках стакан с крышкой (FullWithLid) и жмут E — NPC мутирует и начинается погоня.
/// С пустыми руками — подсказка "Принесите кофе".
/// </summary>
[DisallowMultipleComponent]
public class NpcCoffeeReceiver : MonoBehaviour, IInteractable
{
	[Header("Подсказки")]
	[SerializeField] private string _promptNeedCoffee = "Принесите кофе (E)";
	[SerializeField] private string _promptGiveCoffee = "Отдать кофе (E)";

	[Header("Связи")]
	[SerializeField] private HorrorChaseManager _chaseManager;
	[SerializeField] private float _startChaseDelay = 5f;
	[SerializeField] private MonsterAudio _monsterAudio;


	[Header("Анимация NPC (необязательно)")]
	[SerializeField] private Animator _animator;
	[SerializeField] private string _angryTriggerName = "Angry";

	/// <summary>
	/// Set before any effect so the monster change and chase start run only once.
	/// </summary>
	private bool _alreadyTriggered;

	public string GetPrompt()
	{
		if (_alreadyTriggered)
		{
			return string.Empty;
		}

		var held = HorrorPickupItem.CurrentlyHeld;

		// Если в руках ничего нет — даём подсказку про кофе
		if (held == null)
		{
			return _promptNeedCoffee;
		}

		// Если в руках есть стакан с крышкой — разрешаем взаимодействие
		var cup = held.GetComponent<CoffeeCupController>();
		if (cup == null)
		{
			return string.Empty;
		}

		if (cup.State != CoffeeCupController.CupContentState.FullWithLid)
		{
			return string.Empty;
		}

		return _promptGiveCoffee;
	}

	public void Interact(PlayerInteractor interactor)
	{
		if (_alreadyTriggered)
			return;

		var held = HorrorPickupItem.CurrentlyHeld;
		if (held == null)
			return;

		var cup = held.GetComponent<CoffeeCupController>();
		if (cup == null)
			return;

		// Должен быть стакан с крышкой
		if (cup.State != CoffeeCupController.CupContentState.FullWithLid)
			return;

		// Дали кофе — одноразовое взаимодействие
		_alreadyTriggered = true;

		// Убираем стакан из рук игрока
		HorrorPickupItem.CurrentlyHeld = null;

		var rb = held.GetComponent<Rigidbody>();
		var col = held.GetComponent<Collider>();
		var pickup = held.GetComponent<HorrorPickupItem>();

		if (pickup != null)
		{
			pickup.enabled = false;
		}

		if (rb != null)
		{
			rb.isKinematic = true;
		}

		if (col != null)
		{
			col.enabled = false;
		}

		// The cup is hidden, not destroyed, so other objects still referencing it get no
		// missing-object errors.
		held.gameObject.SetActive(false);

		// Мутируем NPC
		if (_animator != null && !string.IsNullOrEmpty(_angryTriggerName))
		{
			if (_monsterAudio != null)
			{
				_monsterAudio.PlayTransformRoar();
			}
			_animator.SetTrigger(_angryTriggerName);
		}

		// Через _startChaseDelay секунд после мутации начинаем погоню
		if (_chaseManager != null)
		{
			_chaseManager.StartChaseDelayed(_startChaseDelay);
		}
		else
		{
			Debug.LogWarning("NpcCoffeeReceiver: _chaseManager не задан!");
		}
	}
}
