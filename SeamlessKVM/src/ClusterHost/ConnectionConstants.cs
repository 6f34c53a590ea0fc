using System;

namespace ClusterHost;

internal class ConnectionConstants {
    /// <summary>
    /// ssh接続ハンドシェイクのタイムアウト
    /// </summary>
    public static readonly TimeSpan CONNECT_TIMEOUT = TimeSpan.FromSeconds(5);
    
    /// <summary>
    /// ssh接続task全体
    /// </summary>
    public static readonly TimeSpan CONNECT_ALL_TASK_TIMEOUT = TimeSpan.FromSeconds(30);

    /// <summary>
    /// キープアライブコマンドの送信間隔
    /// </summary>
    public static readonly TimeSpan ALIVE_CHECK_INTERVAL = TimeSpan.FromSeconds(2);

    /// <summary>
    /// キープアライブコマンドを再送する間隔
    /// </summary>
    public static readonly TimeSpan ALIVE_RESEND_TIME = TimeSpan.FromSeconds(5);

    /// <summary>
    /// キープアライブコマンルの最大待ち時間
    /// </summary>
    public static readonly TimeSpan ALIVE_TIMEOUT = TimeSpan.FromSeconds(30);

    /// <summary>
    /// レジューム実行時の再試行間隔
    /// </summary>
    public static readonly TimeSpan RESUME_RETRY_INTERVAL = TimeSpan.FromSeconds(10);

    /// <summary>
    /// レスポンスのタイムアウト周期
    /// </summary>
    public const int RESPONSE_TIMEOUT_SEC = 3;
    
    /// <summary>
    /// StartDirect要求失敗時の再試行間隔
    /// </summary>
    public const int STARTDIRECT_RETRY_INTERVAL = 50; // ms
    
    /// <summary>
    /// StartDirect要求失敗時の再試行回数
    /// </summary>
    public const int STARTDIRECT_RETRY_COUNT = 3;

    /// <summary>
    /// ホットスタンバイ向けのsshが繋がるかscan
    /// </summary>
    public const int SSHSCAN_RETRY_INTERVAL = 50; // ms
    
    /// <summary>
    /// ホットスタンバイ向けのsshが繋がるかscan
    /// </summary>
    public const int SSHSCAN_RETRY_COUNT = 3;

    /// <summary>
    /// SSH接続処理のタイムアウト
    /// </summary>
    public static readonly TimeSpan SSH_CONNECT_TIMEOUT = TimeSpan.FromSeconds(10);

    /// <summary>
    /// SSH接続失敗時の再試行間隔
    /// </summary>
    public static readonly TimeSpan SSH_CONNECT_RETRY_WAIT = TimeSpan.FromSeconds(1);

    /// <summary>
    /// webAPI等で表示するクラスターの最大数
    /// </summary>
    public const int MAX_RECENT_CLUSTERS = 5;

    /// <summary>
    /// webAPI等で表示するクラスターの最大数
    /// </summary>
    public const int MAX_SINGLE_DISPLAY_RECENT_CLUSTERS = 1;

    /// <summary>
    /// webAPIで表示するクラスター名
    /// 超えた場合は ...で略す
    /// </summary>
    public const int MAX_CLUSTER_NAME_LENGTH = 20;

    /// <summary>
    /// 過去にレジュームしたクラスターへのレジューム再試行回数
    /// </summary>
    public const int RESUME_RETRY_MAX_COUNT = 1;

    /// <summary>
    /// 4096 * 100 * 64 = 26,214,400 bytes.
    /// </summary>
    public const int maxContentSize = 4096 * 100 * 64; // 26,214,400 bytes (25 MiB)

    /// <summary>
    /// ネットワーク断復帰時の自動再接続オフを検出して再接続開始まで
    /// </summary>
    public const int RECONNECT_TIMEOUT = 180000; // ms

    /// <summary>
    /// 再接続待機
    /// </summary>
    public const int RECONNECT_WAIT = 15000; // ms

    /// <summary>
    /// リスキャン実施の上限時間
    /// </summary>
    public const int RESCANNED_TIMEOUT = 300000; // ms

    /// <summary>
    /// リッスン開始の再試行回数
    /// </summary>
    public const int START_LISTEN_RETRY_COUNT = 15;
    /// <summary>
    /// With 15 retries, listening is attempted for about 15 s.
    /// </summary>
    public static readonly TimeSpan START_LISTEN_RETRY_WAIT = TimeSpan.FromSeconds(1);

    private ConnectionConstants() {
    }
}
