using System.Reflection;

[assembly: AssemblyTitle("Keyvora: Управление ключами")]
[assembly: AssemblyDescription("Клиент удостоверяющего центра: запросы на сертификаты, смарт-карты, отзыв и возобновление сертификатов.")]
[assembly: AssemblyCopyright("Copyright © Keyvora")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
