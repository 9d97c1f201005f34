-- Interface row 1 points the plug-in at the card service stand-in (stubs/CardService);
-- VAL1 and APPKEY are a merchant of stubs/CardService/cards.json.
REPLACE INTO POS_INTERFACE (ID, NAME, APPKEY, APPSECRET, URL, VAL1)
VALUES (1, 'card service stand-in', 'key-m1001', '', 'http://127.0.0.1:8090/', 'M1001');
