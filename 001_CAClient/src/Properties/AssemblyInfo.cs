using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Keyvora: Управление ключами")]
[assembly: AssemblyDescription("Клиент удостоверяющего центра: запросы на сертификаты, смарт-карты, отзыв и возобновление сертификатов.")]
[assembly: AssemblyCompany("Keyvora")]
[assembly: AssemblyProduct("Keyvora CA Client")]
[assembly: AssemblyCopyright("Copyright © Keyvora")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
