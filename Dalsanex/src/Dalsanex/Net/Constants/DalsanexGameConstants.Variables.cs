namespace Dalsanex.Net.Constants
{
	/// <summary>
	/// Public static fields rather than constants, so any code can reassign them at runtime and
	/// every reader sees the current value. Many start at zero, so anything that multiplies by them
	/// yields zero until they are set.
	/// </summary>
	public static class DalsanexGameVariables
	{
		//Stat
		//캐릭터 시작 수치
		public static float ALLY_STAT_BEGIN_BIRTH = 0f;
		//캐릭터 시작 진화 수치
		public static float ALLY_STAT_BEGIN_EVOLVE = 0f;

		//캐릭터 레벨업 수치
		public static float ALLY_STAT_LEVEL_BIRTH = 0f;

		//캐릭터 레벨업 진화 수치
		public static float ALLY_STAT_LEVEL_EVOLVE = 0f;

		//크리티컬시 배율
		public static int CRI_DAMAGE_ORIGIN = 0;

		//몬스터 시작 수치
		public static float MONSTER_STAT_BIRTH = 0f;

		//몬스터 시작 진화 수치
		public static float MONSTER_STAT_EVOLVE = 0f;


		//BaseDamage
		//공격
		public static float DAMAGE_ATTACK = 0f;

		//속성
		public static float DAMAGE_ELEMENT = 0f;

		//원소력
		public static float DAMAGE_ELEMENTAL_POWER = 0f;

		//방어력 감소
		public static int DAMAGE_DEFENCE_DECREASE = 0;

		//힐
		public static float DAMAGE_HEAL = 0f;


		//Item
		//아이템 강화 추가수치
		public static float ITEM_STAT_MULTIPLE = 0f;

		//아이템 강화 최소 추가횟수
		public static int ITEM_STAT_REINFORCE_COUNTMIN = 0;

		//아이템 강화 최대 추가횟수
		public static int ITEM_STAT_REINFORCE_COUNTMAX = 0;


		//Reward
		//레벨차이 상수
		public static float LEVEL_DIFF_ADJUST_CONST = 0.02f;

		//최소 경험치
		public static float HUNT_MIN_EXP = 5f;

		//기초상수
		public static float HUNT_EXP_CONST = 1f;

		//등급상수
		public static float HUNT_EXP_GRADE_CONST = 5f;

		//최소 골드
		public static float HUNT_MIN_GOLD = 5f;

		//골드 상수
		public static float HUNT_GOLD_CONST = 0.6f;

		//Damage
		//Base
		public static float BASE_DAMAGE_RATE = 0.005f;

		//인원 분노 배율
		public static float DAMAGE_FURY_RISE = 1f;

		//평균 레벨 차이 기본상수
		public static float DAMAGE_FURY_AVG_LEVEL_GAP = 5f;

		//1당 레벨 차이줌 차이 추가 배율
		public static float DAMAGE_FURY_LEVEL_GAP = 0.05f;


		//Battle
		//턴당 마나 상승수치
		public static float TURN_MANA_RISE = 5f;

		//턴당 분노 상승수치
		public static float TURN_FURY_RISE = 5f;

		//전투 진입시 적체력 숨김 체력비율 ( 총 체력의 %)
		public static int BATTLE_ENTER_ENEMY_HEALTH_PERCENT = 20;

		//SOS 호출체력 변수 (총 체력의 %)
		public static int BATTLE_HELP_ME_HEALTH_PERCENT = 30;

		public static int MONSTER_AGGRESSIVE_RAND_VALUE = 0;

		//전투중 아군캐릭터 사망시 회복률 매턴
		public static float BATTLE_END_HEAL_RATE = 0f;


		//Revive
		//만트 부활 차지량
		public static int ALL_REVIVE_CRYSTAL_CHARGE = 10;

		//일반 부활 차지량
		public static int REVIVE_CRYSTAL_CHARGE = 5;


		//Challenge
		//시나리오 진입시 필요 분노
		public static int SCENARIO_ENTER_FURY = 0;
		//시나리오 진입시 필요 마나
		public static int SCENARIO_ENTER_MANA = 10;
		//챌린지 진입시 필요 분노
		public static int CHALLENGE_ENTER_FURY = 0;
		//챌린지 진입시 필요 마나
		public static int CHALLENGE_ENTER_MANA = 10;


		//Sale
		//매각시 희귀도별 허용량
		public static float SALE_QUALITY_NORMAL_PRICE = 1f;
		/// <summary>
		/// The sale factors rise with rarity: normal 1, magic 2, rare 5, legend 10. A legend item
		/// counts ten times what a normal item does.
		/// </summary>
		public static float SALE_QUALITY_MAGIC_PRICE = 2f;
		public static float SALE_QUALITY_RARE_PRICE = 5f;
		public static float SALE_QUALITY_LEGEND_PRICE = 10f;


		//Skill
		//한전투에서 효과중첩 제한횟수
		public static int MAX_SKILL_EFFECT_OVERLAP_COUNT = 2;

		//파티 타입 경험치 적용비율
		//일경우 1 이상은 3  X3배
		public static int PARTY_EXP_VALUE = 3;

		//배속비율
		public static float BATTLE_SPEED1_VALUE = 1f;
		/// <summary>
		/// The second battle speed is twice the first, 2 against 1.
		/// </summary>
		public static float BATTLE_SPEED2_VALUE = 2f;

		//파티 창급 레벨
		public static int PARTY_OPEN_RANK_LEVEL = 10;

		//던전 행동 경직 대기기간
		public static int DUNGEON_FIELD_SLEEP_TIMEOUT = 10;

		//몬스터 스킬 발동 턴 경직의 경우 -1 이하 AOE의 경우 -2임..
		public static int MONSTER_SKILL_MIN_ACTIVE_TURN = -1;

		//몬스터 스킬 발동 턴 경직의 경우 -1 이하 AOE의 경우 -2임..
		public static int MONSTER_SKILL_MAX_ACTIVE_TURN = 1;


		//몬스터 생성직후 3턴(3초) 무적
		public static int MONSTER_SPAWN_INVINCIBLE_TIME = 3;


		//아이템 드롭조건을 위한 게임로직 조건.. 아이템 드롭중 마재 드항이 디자인 됨 particle에서 in-game으로 수정 70 퍼선트 드랍
		public static int DROP_MINE_MATERIAL_PROB = 70;

		//배틀 플레이어 최대수 5
		public static int BATTLE_PLAYER_MAX_COUNT = 5;
	}
}
