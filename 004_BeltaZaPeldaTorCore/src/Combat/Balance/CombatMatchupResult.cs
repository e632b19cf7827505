namespace BeltaZa.PeldaTor.Core.Combat.Balance;

/// <summary>
/// Результат дуельного бою між двома командами.
/// Використовується інструментами балансу.
/// </summary>
public readonly record struct CombatMatchupResult(
    int WinnerTeam,                // Номер команди-переможця
    float DurationSeconds,          // Тривалість бою в секундах
    float Team1DamageDealt,         // Загальна сумарна шкода, нанесена Командою 1
    float Team2DamageDealt,         // Загальна сумарна шкода, нанесена Командою 2
    int Team1Shots,                 // Скільки пострілів зроблено Командою 1
    int Team1Hits,                  // Скільки з них досягли цілі (попали)
    int Team2Shots,                 // Скільки пострілів зроблено Командою 2
    int Team2Hits)                  // Скільки з них досягли цілі (попали)
{
    /// <summary>Коефіцієнт потрапляння (влучність) Команди 1.</summary>
    public float Team1HitRatio => Team1Shots > 0 ? (float)Team1Hits / Team1Shots : 0f;

    /// <summary>Коефіцієнт потрапляння (влучність) Команди 2.</summary>
    public float Team2HitRatio => Team2Shots > 0 ? (float)Team2Hits / Team2Shots : 0f;
}
